/*
 * Plays each job of the program from its start scene through the Play helper, checking the outcome
 * of each. Play.Open loads a named scene, Play.Act feeds scripted inputs and waits, and
 * Play.Screen collects a text trace that the assertions search. Live state is read through
 * Run.CurrentRun, StartArguments.Instance and NatTable's static lists, which carry over from one
 * step of a test to the next. Play.RightTube gives a packet's correct tube as a number from 1, and
 * Play.ThrowRight throws the current packet into it to move the run on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

// One test for each job of the program, played from its start.
public class JobTests
{
    [Fact]
    public void MenuLoadsTheGameInRandomModeAndKeepsItsStartArguments()
    {
        Play.Open("menu");
        // Both singletons are captured before the scene change, so the Assert.Same checks at the
        // end prove they outlived the load rather than being made again.
        PersistentContainer container = PersistentContainer.Instance;
        StartArguments arguments = StartArguments.Instance;

        // 3.1 seconds covers the transition; the trace stamps the load of scene 1 at 3.04.
        Play.Act("grab Run", "wait 3.1");

        Assert.Contains("Run: materials Knopf aktiv", Play.Screen);
        Assert.Contains("Uebergang: trigger StartTransition", Play.Screen);
        Assert.Contains("[   3.04] scene 1 loaded", Play.Screen);
        Assert.Equal(StartArguments.StartMode.RANDOM, StartArguments.Instance.mode);
        Assert.Same(arguments, StartArguments.Instance);
        // Assert.Single both demands exactly one container in the loaded scene and returns it for
        // the identity check.
        Assert.Same(container, Assert.Single(UnityEngine.Object.FindObjectsOfType<PersistentContainer>()));
    }

    [Fact]
    public void RandomRunPlaysFifteenPacketsShowsTheSpeedAndReturnsToTheMenu()
    {
        Play.Open("menu");
        Play.Act("grab Run", "wait 3.1");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<RunTutorialController>());

        // right % 5 + 1 picks the next tube round the ring, never the right one: right tube 5
        // gives 1, right tube 2 gives 3.
        Play.Act("throw " + (Play.RightTube(Run.CurrentRun.CurrentPackage) % 5 + 1));
        for (int i = 0; i < 15; i++)
        {
            Play.ThrowRight();
        }

        Assert.Contains("Status/Meldung: \"Internetgeschwindigkeit:  | ", Play.Screen);
        // The score stays at zero even after fifteen correct throws.
        Assert.Equal(0u, Run.CurrentRun.Player.Score);
        Assert.Equal(5, NatTable.Entries.Count);
        Play.Act("wait 5");
        // Only the last trace line that mentions a scene counts, so the earlier load from the menu
        // cannot satisfy it.
        Assert.EndsWith("scene 0 loaded", Play.Screen.Trim().Split('\n').Last(l => l.Contains("scene")));
    }

    [Fact]
    public void TutorialPlaysItsStepsAndGoesBackToTheMenu()
    {
        Play.Open("menu");
        Play.Act("grab Tutorial", "wait 3.1");
        List<string> placed = new List<string>();
        // Subscribing is possible only after the wait, once the tutorial scene has made
        // Run.CurrentRun.
        Run.CurrentRun.CorrectPackagePlacement += (s, e) => placed.Add(e.Type);
        Play.Act("wait 3.5");
        // After 3.5 seconds the agent has walked to the marker of step 2.
        Assert.Equal(Play.Find<TutorialStep>("Schritt 2").transform.position, Play.Find<TutorialAgent>().transform.position);
        Play.Act("wait 5");
        // No packet exists yet; the tutorial holds until the A press.
        Assert.Null(UnityEngine.Object.FindObjectsOfType<PackageScript>().FirstOrDefault());
        // The step's spoken line is over: the agent is silent while it waits for the button
        Assert.EndsWith("Agent: Talk False", Play.Screen.Split('\n').Last(l => l.Contains("Agent: Talk")));

        // One correct throw of each kind follows, and the recorded order shows direct, then
        // outgoing, then incoming.
        Play.Act("press A");
        for (int i = 0; i < 3; i++)
        {
            Play.ThrowRight();
        }
        Play.Act("wait 4");

        Assert.Equal(new[] { "Correct Direct", "Correct Outgoing", "Correct Incoming" }, placed);
        Assert.Contains("Agent: Talk True", Play.Screen);
        Assert.Contains("Agent: Talk False", Play.Screen);
        Assert.Contains("Anleitung: plop-up", Play.Screen);
        // Only text after the last BackToMenu entry is searched, so the return to scene 0 must
        // follow it.
        Assert.Contains("scene 0 loaded", Play.Screen.Split("BackToMenu").Last());
    }

    [Fact]
    public void InteractiveTutorialRevealsTheStatusStageByStage()
    {
        Play.Open("interactive");
        StatusScript status = Play.Find<StatusScript>();
        // Each correct throw reveals one more stage: routing after the first (NAT still blank),
        // external address and NAT after the second, the message after the third.
        Assert.Equal("", status.RoutingText.text);

        Play.ThrowRight();
        Assert.StartsWith("Routing-Tabelle:", status.RoutingText.text);
        Assert.Equal("", status.NatText.text);
        Play.ThrowRight();
        Assert.Equal("Externe IP: 203.0.113.72", status.ExternalAdressText.text);
        // The NAT line pairs the second packet's source with the external port 6000.
        Assert.Equal("NAT-Tabelle:\n" + Run.CurrentRun.Packages[1].Source.getStrAdressWithPort() + " <-> 203.0.113.72:6000", status.NatText.text);
        Play.ThrowRight();

        Assert.Equal("Gut gemacht!", status.MessageText.text);
        // With the third packet placed, the run has no current package left.
        Assert.Null(Run.CurrentRun.CurrentPackage);
    }

    [Fact]
    public void StudyCountsDownPlaysTwentyOnePacketsAndWritesItsLog()
    {
        // One second of slack keeps a log written right at the start inside the time filter below.
        DateTime start = DateTime.Now.AddSeconds(-1);
        Play.Open("study01");
        Play.Act("wait 2.9");
        // At 2.9 seconds the countdown has not yet started a run; by 3.1 it has and shows packet 1
        // of 21.
        Assert.Null(Run.CurrentRun);
        Play.Act("wait 0.2");
        Assert.Equal("1/21", Play.Find<Study01Script>().progressText.text);
        Package first = Run.CurrentRun.CurrentPackage;
        string packet = ";" + IpUtils.ConvertAdressToString(first.Source) + ";" + IpUtils.ConvertAdressToString(first.Destination);
        int right = Play.RightTube(first), wrong = right % 5 + 1;
        string rightTube = ";" + IpUtils.ConvertUIntToString(Run.CurrentRun.Tubes[right - 1].IpAdress);
        string wrongTube = ";" + IpUtils.ConvertUIntToString(Run.CurrentRun.Tubes[wrong - 1].IpAdress);

        // The first packet is played three times: missed and respawned, thrown into the wrong
        // tube, then thrown right by the loop, whose 21 right throws finish the study.
        Play.Act("miss", "throw " + wrong);
        for (int i = 0; i < 21; i++)
        {
            Play.ThrowRight();
        }

        Assert.Contains("Fortschritt: \"21/21\"", Play.Screen);
        Assert.StartsWith("Internetgeschwindigkeit", Play.Find<StatusScript>().MessageText.text);
        // The progress text is cleared once the study ends.
        Assert.Equal("", Play.Find<Study01Script>().progressText.text);
        FileInfo log = Assert.Single(new DirectoryInfo("Temp").GetFiles("Run-*.txt"), f => f.LastWriteTime >= start);
        // Everything before the first semicolon is cut from each line, so the comparison sees only
        // the event name and addresses.
        string[] lines = File.ReadAllLines(log.FullName).Select(l => l.Substring(l.IndexOf(';'))).ToArray();
        Assert.Equal(new[] { ";Run Started",
            ";Package Gripped" + packet, ";Package Thrown" + packet, ";Package Respawn" + packet,
            ";Package Gripped" + packet, ";Package Thrown" + packet, ";Wrong Direct" + packet + wrongTube,
            ";Package Gripped" + packet, ";Package Thrown" + packet, ";Correct Direct" + packet + rightTube }, lines.Take(10));
    }

    [Fact]
    public void ThrowStudyCyclesThePipesUntilFinished()
    {
        Play.Open("studie");
        Play.Act("press right");
        XRSocketInteractor socket = Play.Find<XRSocketInteractor>("Ablage Lang");
        // The long tray's socket stays off for three seconds after the first press.
        Assert.False(socket.enabled);
        Play.Act("wait 3");
        Assert.True(socket.enabled);

        // Activating while holding and then releasing throws the packet and turns the socket off
        // again; after another three seconds the packet is dropped into it.
        Play.Act("grab Paket", "activate", "release");
        Assert.False(socket.enabled);
        Play.Act("wait 3", "grab Paket", "drop", "wait 0.1");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<DebugScript>());
        Assert.Contains("log: SelectEnter registered", Play.Screen);
        Assert.Contains("log: On Activate registered", Play.Screen);

        // Thirty presses alternate, starting with left, which brings the display to 30 and ends
        // the study.
        for (int i = 1; i < 31; i++)
        {
            Play.Act(i % 2 == 0 ? "press right" : "press left");
        }
        Assert.Contains("Anzeige: \"30\"", Play.Screen);
        Assert.Equal("Finished", Play.Find<TextMesh>().text);
        Assert.Contains("Rohr Kurz: active True", Play.Screen);
    }

    [Fact]
    public void AimedThrowSnapsToTheNearestTube()
    {
        Play.Open("interactive");
        Tube hit = null;
        // Every tube reports a wrong packet to the same variable, so the assertion learns which
        // one was hit.
        Run.CurrentRun.Tubes.ForEach(t => t.WrongPackageRecieved += (s, e) => hit = (Tube)s);

        // Toward the edge of tube 2's opening, where an unaimed throw would fall short
        PlayerInput.Throw(Scenes.Tubes[1].transform.position + new Vector3(0.9f, 0, 0), PlayerInput.ThrowSpeed);

        Assert.Same(Run.CurrentRun.Tubes[1], hit);
    }

    [Fact]
    public void TubeFlashesScoresAndRevealsTheNatMapping()
    {
        Play.Open("interactive");
        Run run = Run.CurrentRun;
        // The rim is the first mesh renderer under tube 1; its second material shows the flash.
        MeshRenderer rim = Scenes.Tubes[0].GetComponentsInChildren<MeshRenderer>()[0];

        Play.Act("throw 1");
        // The last rim line is used, with its first ten characters cut off; it shows tube 1
        // flashing red for the wrong throw.
        Assert.Equal("Rohr 1/Rand: materials Rohr, Rot", Play.Screen.Split('\n').Last(l => l.Contains("Rand")).Substring(10).Trim());
        Assert.Equal(0u, run.Player.Score);
        Play.ThrowRight();
        Assert.Contains("Rohr 3/Rand: materials Rohr, Gruen", Play.Screen);
        // The count is taken before the next correct throw, which must add exactly one mapping,
        // for the second packet's source.
        int shown = NatTable.CurrentEntries.Count;
        Play.ThrowRight();

        Assert.Equal(0u, run.Player.Score);
        Assert.Equal(shown + 1, NatTable.CurrentEntries.Count);
        Assert.Same(run.Packages[1].Source, NatTable.CurrentEntries.Last().InternalAdress);
        // The rim's flash material has gone back to the plain one by the end.
        Assert.Equal("Rohr", rim.materials[1].name);
    }

    [Fact]
    public void PacketHittingTheWallRespawns()
    {
        Play.Open("game");
        Play.Act("miss");

        PackageScript packet = Play.Find<PackageScript>();
        Assert.Contains("Paket(Clone): sound Erscheinen", Play.Screen);
        Assert.Contains("Paket(Clone): trigger Respawn", Play.Screen);
        // Comparing ToString forms rounds the floats, so tiny physics drift does not fail the
        // check.
        Assert.Equal(Scenes.SpawnPoint.ToString(), packet.transform.position.ToString());
        Assert.True(packet.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void CannonFiresEachSecondWithSpread()
    {
        Play.Open("cannon");
        // Just over three seconds gives exactly three shots at one a second.
        Play.Act("wait 3.01");

        Assert.Equal(3, Play.Screen.Split('\n').Count(l => l.Contains("log: (")));
        Rigidbody[] balls = UnityEngine.Object.FindObjectsOfType<Rigidbody>();
        Assert.Equal(3, balls.Length);
        Assert.All(balls, b => Assert.InRange(b.velocity.z, 1.7f, 4.3f));
        // Different sideways speeds show the spread.
        Assert.NotEqual(balls[0].velocity.x, balls[1].velocity.x);
    }

    [Fact]
    public void GameManagerStartsARunAndLogsIt()
    {
        Play.Open("gamemanager");

        // The newline demands the OnRunStarted line with nothing after it.
        Assert.Contains("log: OnRunStarted\n", Play.Screen);
        Assert.Contains("log: Event: Run Started", Play.Screen);
        Assert.Equal(5, Run.CurrentRun.Tubes.Count);
    }
}
