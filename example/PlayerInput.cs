// The engine's part of the player: turns typed actions into a hand's grabs and throws and a
// controller's buttons, calling what the scenes wire to those events.
using System;
using System.Globalization;
using System.Linq;
using BezierSolution;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using Object = UnityEngine.Object;

public static class PlayerInput
{
    // How fast the hand moves in a throw, in metres per second
    public const float ThrowSpeed = 2;
    static GameObject held;

    public static void Act(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "throw":
                Throw(Scenes.Tubes[int.Parse(argument) - 1].transform.position, ThrowSpeed);
                break;
            case "miss":
                Throw(Scenes.SpawnPoint + Vector3.back * 4, ThrowSpeed);
                break;
            case "grab":
                Grab(argument);
                break;
            case "activate":
                held?.GetComponent<DebugScript>().ActivateOn();
                Engine.Step();
                break;
            case "drop":
                LetGo(true);
                break;
            case "release":
                LetGo(false);
                break;
            case "press":
                Press(argument);
                break;
            case "wait":
                Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "":
                break;
            default:
                Console.WriteLine("Unbekannte Aktion: " + line);
                break;
        }
    }

    // Takes the current packet in the hand (select: onGripStarted), moves the hand toward the
    // target for twelve physics steps, lets go (onReleaseGrip) and lets the packet fly.
    public static void Throw(Vector3 target, float handSpeed)
    {
        PackageScript packet = WaitForPacket();
        if (packet == null)
        {
            Console.WriteLine("Kein Paket zum Werfen.");
            return;
        }
        // A second to reach for it
        Engine.Run(1);
        Transform hand = Scenes.Hand.transform;
        hand.position = Scenes.SpawnPoint;
        packet.onGripStarted(new SelectEnterEventArgs { interactorObject = Scenes.Hand.GetComponent<XRDirectInteractor>() });
        Vector3 move = (target - hand.position).normalized * handSpeed * Time.fixedDeltaTime;
        for (int i = 0; i < 12; i++)
        {
            hand.position += move;
            packet.transform.position = hand.position;
            Engine.Step();
        }
        packet.onReleaseGrip();
        for (int i = 0; i < 150 && Object.FindObjectsOfType<PackageScript>().Contains(packet); i++)
        {
            Engine.Step();
        }
    }

    // The newest packet, once it has come out of its tube (waits at most 30 s).
    public static PackageScript WaitForPacket()
    {
        for (int i = 0; i < 1500; i++)
        {
            PackageScript packet = Object.FindObjectsOfType<PackageScript>().LastOrDefault();
            BezierWalkerWithSpeed walker = packet?.GetComponent<BezierWalkerWithSpeed>();
            if (packet != null && !(walker.enabled && walker.speed > 0))
            {
                return packet;
            }
            Engine.Step();
        }
        return null;
    }

    // Grabs the newest object whose name starts with the given one: a menu button, or a packet of
    // the throw study, which the hand then holds.
    static void Grab(string name)
    {
        GameObject target = Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject).LastOrDefault(g => g.name.StartsWith(name));
        if (target?.GetComponent<ChangeSceneButtonScript>() != null)
        {
            target.GetComponent<ChangeSceneButtonScript>().OnGrabStarted();
        }
        else if (target?.GetComponent<DebugScript>() != null)
        {
            held = target;
            target.GetComponent<DebugScript>().SelectEnter();
        }
        else
        {
            Console.WriteLine("Nichts zum Greifen: " + name);
        }
        Engine.Step();
    }

    // Lets go of the held packet of the throw study: into its drop zone, whose socket takes it
    // while enabled, or anywhere else, which sends it along its path again.
    static void LetGo(bool intoDropZone)
    {
        RestartBezierWalker restart = held?.GetComponent<RestartBezierWalker>();
        if (restart == null)
        {
            Console.WriteLine("Kein Paket in der Hand.");
            return;
        }
        if (intoDropZone && restart.dropZone.GetComponent<XRSocketInteractor>().enabled)
        {
            restart.dropZone.GetComponent<DestroyObject>().DestroyObj(held.GetComponent<XRBaseInteractable>());
        }
        else
        {
            restart.RestartBezier();
        }
        held = null;
        Engine.Step();
    }

    // Holds a controller's primary button (left, right) or a tutorial's input action for a frame.
    static void Press(string name)
    {
        if (!Scenes.Controllers.ContainsKey(name) && !Scenes.Actions.Any(a => a.name == name))
        {
            Console.WriteLine("Keine solche Taste: " + name);
            return;
        }
        foreach (bool pressed in new[] { true, false })
        {
            if (Scenes.Controllers.TryGetValue(name, out InputDevice device))
            {
                device.SetFeatureValue(CommonUsages.primaryButton, pressed);
            }
            Scenes.Actions.Where(a => a.name == name).ToList().ForEach(a => a.pressed = pressed);
            Engine.Step();
        }
    }
}
