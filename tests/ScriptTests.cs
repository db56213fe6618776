/*
 * Checks engine scripts on their own inside the interactive scene, acting through
 * PlayerInput.Throw, Engine.Step and direct calls on TubeScript and StatusScript.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules of the engine scripts that the jobs rest on, in the scenes as the start builds them.
public class ScriptTests
{
    [Fact]
    public void SlowReleasesDropThePacketWithoutAThrow()
    {
        Play.Open("interactive");
        PackageScript packet = Play.Find<PackageScript>();
        int thrown = 0;
        packet.PackageThrown += (s, e) => thrown++;

        // Over a tube under 0.1 m/s, then toward no tube under 1.2 m/s
        PlayerInput.Throw(Scenes.Tubes[2].transform.position, 0.05f);
        // The slow release over the tube leaves the packet as a dynamic body that falls, not a
        // throw.
        Assert.False(packet.GetComponent<Rigidbody>().isKinematic);
        PlayerInput.Throw(Scenes.SpawnPoint + Vector3.back, 1);

        Assert.False(packet.GetComponent<Rigidbody>().isKinematic);
        // Neither release raised PackageThrown.
        Assert.Equal(0, thrown);
    }

    [Fact]
    public void HandVelocityAndTurnAreTheAverageOfTheLastEightSteps()
    {
        Play.Open("interactive");
        XRVelocityInteractor hand = Scenes.Hand.GetComponent<XRVelocityInteractor>();
        // Starting at 354 degrees, twelve one-degree steps end at 366, so the averaging must read
        // the wrap at 360 as one degree, not a jump of minus 359.
        Scenes.Hand.transform.eulerAngles = new Vector3(0, 354, 0);

        // The hand turns one degree a step, across 360
        foreach (float speed in new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 3, 3, 3, 3 })
        {
            Scenes.Hand.transform.position += Vector3.forward * speed * Time.fixedDeltaTime;
            Scenes.Hand.transform.eulerAngles += new Vector3(0, 1, 0);
            Engine.Step();
        }

        // The last eight speeds are 1, 1, 1, 1, 3, 3, 3, 3, which average 16 / 8 = 2.
        Assert.Equal(2, hand.velocity.z, 3);
        // One degree per fixed step is asserted as a turn of 50.
        Assert.Equal(50, hand.rotation.y, 0);
    }

    [Fact]
    public void MutedTubeOpensAgainAfterItsTime()
    {
        Play.Open("interactive");
        TubeScript tube = Scenes.Tubes[0].GetComponent<TubeScript>();

        // Muted for 0.5 seconds: still off at 0.4, on again by 0.6.
        tube.MuteCollider(0.5f);
        Play.Act("wait 0.4");
        Assert.False(tube.GetComponent<SphereCollider>().enabled);
        Play.Act("wait 0.2");

        Assert.True(tube.GetComponent<SphereCollider>().enabled);
    }

    [Fact]
    public void TubeDestroysWhateverEntersAndHandsOnlyPacketsWithDataToItsTube()
    {
        Play.Open("interactive");
        List<string> received = new List<string>();
        Run.CurrentRun.Tubes[0].WrongPackageRecieved += (s, e) => received.Add(e.Type);
        GameObject ball = new GameObject("Ball");
        ball.AddComponent<Rigidbody>().isKinematic = true;
        ball.AddComponent<SphereCollider>();
        GameObject packet = Play.Find<PackageScript>().gameObject;
        // The copy made with Instantiate is destroyed like the others, yet only the original
        // reaches the tube, as the single event shows.
        GameObject withoutData = Object.Instantiate(packet);

        foreach (GameObject go in new[] { ball, withoutData, packet })
        {
            go.transform.position = Scenes.Tubes[0].transform.position;
        }
        Play.Act("wait 0.1");

        Assert.DoesNotContain(Object.FindObjectsOfType<Rigidbody>(), r => r.gameObject == ball || r.gameObject == withoutData || r.gameObject == packet);
        Assert.Equal(new[] { "Wrong Direct" }, received);
    }

    [Fact]
    public void StatusPanelWritesRoutingExternalAdressNatAndMessage()
    {
        Play.Open("interactive");
        StatusScript status = Play.Find<StatusScript>();
        // A one-entry NAT list makes the NAT text predictable.
        NatTable.CurrentEntries = new List<NatTableEntry> { new NatTableEntry { InternalAdress = new Adress(IpUtils.getUInt32FromIPAdress("192.168.1.7"), 80), ExternalAdress = new Adress(IpUtils.EXT, 6000) } };

        status.ShowAll();
        status.FinishGame("Ende");

        Assert.Equal("Routing-Tabelle:\n0.0.0.0 - 255.255.255.255 -> 203.0.113.1", status.RoutingText.text);
        Assert.Equal("Externe IP: 203.0.113.72", status.ExternalAdressText.text);
        // The double space is port 80's padding followed by the separator.
        Assert.Equal("NAT-Tabelle:\n192.168.1.7:80  <-> 203.0.113.72:6000", status.NatText.text);
        Assert.Equal("Ende", status.MessageText.text);
        status.Clear();
        Assert.All(new[] { status.RoutingText, status.ExternalAdressText, status.NatText, status.MessageText }, t => Assert.Equal("", t.text));
    }
}
