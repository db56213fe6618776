/*
 * Checks the game model as a plain library, without scenes: runs are built with the Run
 * constructor and Start, packets are handed to tubes with HandlePackage, and the tubes' events
 * report an outcome string. Package, NatTable, IpUtils and GameState are also called directly, and
 * NatTable's static lists are read after a run has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// The game model as a library, and the rules the jobs rest on.
public class ModelTests
{
    static readonly uint Outside = IpUtils.getUInt32FromIPAdress("66.220.149.25");

    [Fact]
    public void GameRunMakesItsPacketsNatEntriesAndTheSixTubeOutcomes()
    {
        // The third argument counts triples: four triples of internal, outgoing and incoming
        // packets make twelve packages and four NAT entries.
        Run run = new Run(10, 5, 4, null);
        run.Start();

        Assert.Equal(12, run.Packages.Count);
        List<Package> incoming = run.Packages.Where(p => p.Destination.IpAdress == IpUtils.EXT).ToList();
        Assert.Equal(4, incoming.Count);
        Assert.Equal(new ushort[] { 6000, 6001, 6002, 6003 }, NatTable.Entries.Select(e => e.ExternalAdress.Port));
        // Each incoming packet goes to a NAT entry's external address, in entry order.
        Assert.Equal(NatTable.Entries.Select(e => e.ExternalAdress), incoming.Select(p => p.Destination));

        List<string> outcomes = new List<string>();
        foreach (Tube t in run.Tubes)
        {
            t.CorrectPackageRecieved += (s, e) => outcomes.Add(e.Type);
            t.WrongPackageRecieved += (s, e) => outcomes.Add(e.Type);
        }
        NatTableEntry entry = NatTable.Entries[0];
        // mapped owns the first entry's internal address, wan is the last tube, and other is
        // neither, so each of the six calls below yields one distinct outcome.
        Tube mapped = run.Tubes.First(t => t.IpAdress == entry.InternalAdress.IpAdress);
        Tube other = run.Tubes.First(t => t != mapped && t != run.Tubes.Last());
        Tube wan = run.Tubes.Last();
        Package direct = new Package(new Adress(mapped.IpAdress, 80), new Adress(other.IpAdress, 80));
        Package toOutside = new Package(new Adress(mapped.IpAdress, 80), new Adress(Outside, 80));
        Package fromOutside = new Package(new Adress(Outside, 80), entry.ExternalAdress);

        other.HandlePackage(direct);
        mapped.HandlePackage(fromOutside);
        wan.HandlePackage(toOutside);
        wan.HandlePackage(direct);
        other.HandlePackage(fromOutside);
        other.HandlePackage(toOutside);

        Assert.Equal(new[] { "Correct Direct", "Correct Incoming", "Correct Outgoing", "Wrong Direct", "Wrong Incoming", "Wrong Outgoing" }, outcomes);
    }

    [Fact]
    public void CreatePackagesRejectsZeroTriplesOrNoTubesAndMakesOneOfEachKindPerTriple()
    {
        List<Tube> tubes = Tube.CreateTubes(5);
        // Zero triples and a null tube list are both rejected.
        Assert.Throws<ArgumentException>(() => Package.CreatePackages(0, tubes));
        Assert.Throws<ArgumentException>(() => Package.CreatePackages(2, null));

        List<Package> packages = Package.CreatePackages(2, tubes);

        // The first four tubes are local; the fifth is the WAN side.
        Func<Adress, bool> local = a => tubes.Take(4).Any(t => t.IpAdress == a.IpAdress);
        // For two triples the internal packets come first, followed by alternating outgoing and
        // incoming ones.
        Assert.Equal(new[] { "internal", "internal", "outgoing", "incoming", "outgoing", "incoming" },
            packages.Select(p => local(p.Source) ? (local(p.Destination) ? "internal" : "outgoing") : "incoming"));
    }

    [Fact]
    public void RandomNatEntriesCountFromPort6000AndNeverMapTheWanTube()
    {
        List<Tube> tubes = Tube.CreateTubes(5);

        List<NatTableEntry> entries = NatTable.GenerateRandomTableEntries(200, tubes, IpUtils.EXT);

        // Two hundred entries number their ports 6000 to 6199; their internal addresses cover all
        // four local tubes and never the fifth.
        Assert.Equal(Enumerable.Range(6000, 200).Select(p => (ushort)p), entries.Select(e => e.ExternalAdress.Port));
        Assert.Equal(tubes.Take(4).Select(t => t.IpAdress).OrderBy(ip => ip), entries.Select(e => e.InternalAdress.IpAdress).Distinct().OrderBy(ip => ip));
    }

    [Fact]
    public void DemoRunMakesThePacketKindOfEachDifficultyAndMixesThemAtRandom()
    {
        Run run = new Run(5, 5, 64);
        run.Start();
        Func<uint, bool> local = ip => run.Tubes.Take(4).Any(t => t.IpAdress == ip);
        Func<string> next = () =>
        {
            Package p = run.GetNextPackage();
            if (local(p.Source.IpAdress) && local(p.Destination.IpAdress) && p.Source.IpAdress != p.Destination.IpAdress)
                return "internal";
            if (local(p.Source.IpAdress) && !local(p.Destination.IpAdress) && p.Destination.IpAdress != IpUtils.EXT)
                return "outgoing";
            // An incoming packet must target a current NAT entry's external address; anything
            // unmatched counts as other.
            return !local(p.Source.IpAdress) && NatTable.CurrentEntries.Any(e => e.ExternalAdress == p.Destination) ? "incoming" : "other";
        };

        run.DifficultyParameter = Difficulty.Internal;
        Assert.Equal("internal", next());
        run.DifficultyParameter = Difficulty.Outgoing;
        Assert.Equal("outgoing", next());
        run.DifficultyParameter = Difficulty.Incoming;
        Assert.Equal("incoming", next());
        run.DifficultyParameter = Difficulty.Random;
        // Sixty-one random draws must cover all three kinds and never give other.
        Assert.Equal(new[] { "incoming", "internal", "outgoing" }, Enumerable.Range(0, 61).Select(i => next()).Distinct().OrderBy(k => k));
    }

    [Fact]
    public void RunKeepsTheScoreAtZeroRevealsMappingsAndFinishesWithTheLastPacket()
    {
        // One triple gives three packets, drawn until GetNextRandomPackage returns null.
        Run run = new Run(10, 5, 1, null);
        run.Start();
        int finished = 0;
        run.RunFinished += (s, e) => finished++;
        int drawn = 0;

        for (Package p = run.GetNextRandomPackage(); p != null; p = run.GetNextRandomPackage())
        {
            drawn++;
            Assert.Equal(0, finished);
            Tube right = run.Tubes[Play.RightTube(p) - 1];
            // A wrong tube first, then the right one; neither changes the score.
            run.Tubes.First(t => t != right).HandlePackage(p);
            Assert.Equal(0u, run.Player.Score);
            right.HandlePackage(p);
            if (right == run.Tubes.Last())
            {
                // When the right tube is the WAN tube, the packet's source now appears in exactly
                // one current mapping.
                Assert.Single(NatTable.CurrentEntries, m => m.InternalAdress == p.Source);
            }
        }

        Assert.Equal(3, drawn);
        Assert.Null(run.CurrentPackage);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void AdressesConvertBetweenDottedTextAndNumberAndPadShortPorts()
    {
        Assert.Equal(0xC0A80102u, IpUtils.getUInt32FromIPAdress("192.168.1.2"));
        Assert.Equal("203.0.113.72", IpUtils.ConvertUIntToString(IpUtils.EXT));
        // A two-digit port gets one trailing space, so it takes up as much room as a three-digit
        // port.
        Assert.Equal("192.168.1.2:80 ", new Adress(0xC0A80102u, 80).getStrAdressWithPort());
        Assert.Equal("192.168.1.2:100", new Adress(0xC0A80102u, 100).getStrAdressWithPort());
    }

    [Fact]
    public void GameStateReadsSpeedAndDifficultyFromJson()
    {
        GameState state = GameState.CreateFromJSON("{\"speed\": 2.5, \"difficulty\": \"Incoming\"}");

        Assert.Equal(2.5f, state.speed);
        Assert.Equal("Incoming", state.difficulty);
    }
}
