using System.Collections.Generic;
using System.Linq;
using Xunit;

// Job 12: the game model as a library, and the rules the jobs rest on.
public class ModelTests
{
    static readonly uint Outside = IpUtils.getUInt32FromIPAdress("66.220.149.25");

    [Fact]
    public void GameRunMakesItsPacketsNatEntriesAndTheSixTubeOutcomes()
    {
        Run run = new Run(10, 5, 4, null);
        run.Start();

        Assert.Equal(12, run.Packages.Count);
        List<Package> incoming = run.Packages.Where(p => p.Destination.IpAdress == IpUtils.EXT).ToList();
        Assert.Equal(4, incoming.Count);
        Assert.Equal(new ushort[] { 6000, 6001, 6002, 6003 }, NatTable.Entries.Select(e => e.ExternalAdress.Port));
        Assert.Equal(NatTable.Entries.Select(e => e.ExternalAdress), incoming.Select(p => p.Destination));

        List<string> outcomes = new List<string>();
        foreach (Tube t in run.Tubes)
        {
            t.CorrectPackageRecieved += (s, e) => outcomes.Add(e.Type);
            t.WrongPackageRecieved += (s, e) => outcomes.Add(e.Type);
        }
        NatTableEntry entry = NatTable.Entries[0];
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
}
