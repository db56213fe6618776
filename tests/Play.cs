using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays a scene as the start does: a new program, the scene's builder, typed actions.
static class Play
{
    static StringWriter screen;

    public static string Screen => screen.ToString();

    public static void Open(string scene)
    {
        screen = new StringWriter();
        Engine.Out = screen;
        Run.CurrentRun = null;
        Scenes.Open(scene);
    }

    public static void Act(params string[] actions)
    {
        foreach (string action in actions)
        {
            PlayerInput.Act(action);
        }
    }

    // Waits for the current packet and throws it into the tube it belongs to.
    public static void ThrowRight()
    {
        Act("throw " + RightTube(PlayerInput.WaitForPacket().GetDataPackage()));
    }

    // The tube (1 to 5) a packet must go to: its destination, the local end of its NAT mapping,
    // or else the WAN tube.
    public static int RightTube(Package p)
    {
        List<Tube> tubes = Run.CurrentRun.Tubes;
        NatTableEntry entry = NatTable.Entries.FirstOrDefault(e => e.ExternalAdress.Equals(p.Destination));
        uint destination = entry != null ? entry.InternalAdress.IpAdress : p.Destination.IpAdress;
        int index = tubes.FindIndex(t => t.IpAdress == destination);
        return (index < 0 ? tubes.Count : index + 1);
    }

    public static T Find<T>(string name = "") where T : Component
    {
        return Object.FindObjectsOfType<T>().Last(c => c.gameObject.name.StartsWith(name));
    }
}
