/*
 * A packet with source and destination addresses, plus factories that build a run's packet set.
 * The constructors draw fresh addresses from IpUtils' shared counter whenever an internal end is
 * requested.
 */
using System;
using System.Collections.Generic;

public class Package
{
    public Adress Source { get; set; }

    public Adress Destination { get; set; }

    public Object Content { get; set; }

    /// <summary>
    /// Ports run from 20 to 4999, and an internal destination reuses the source port.
    /// </summary>
    public Package(bool internalSource, bool internalDestination)
    {
        var srcPort = (UInt16)(new Random()).Next(20, 5000);

        if (internalSource)
        {
            Source = new Adress(IpUtils.createInternalIPAdress(), srcPort);
        }
        else
        {
            Source = IpUtils.generateRandomExternalAdress();
        }
        

        if (internalDestination)
        {
            Destination = new Adress(IpUtils.createInternalIPAdress(), srcPort);
            return;
        }

        Destination = IpUtils.generateRandomExternalAdress();

    }

    public Package(bool internalSource, Adress givenDestination)
    {
        var srcPort = (UInt16)(new Random()).Next(20, 5000);

        if (internalSource)
        {
            Source = new Adress(IpUtils.createInternalIPAdress(), srcPort);
        }
        else
        {
            Source = IpUtils.generateRandomExternalAdress();
        }

        Destination = givenDestination;
    }

    public Package(Adress givenSource, bool internalDestination)
    {
        var destPort = (UInt16)(new Random()).Next(20, 5000);

        Source = givenSource;

        if (internalDestination)
        {
            Destination = new Adress(IpUtils.createInternalIPAdress(), destPort);
            return;
        }

        Destination = IpUtils.generateRandomExternalAdress();

    }

    public Package(Adress givenSource, Adress givenDestination)
    {
        Source = givenSource;
        Destination = givenDestination;
    }
    
    public static List<Package> CreatePackages(int tripleCount, List<Tube> tubes)
    {
        // Zero triples or a null tube list throws ArgumentException.
        if (tripleCount == 0 || tubes is null)
        {
            throw new ArgumentException("Cannot create Packages with given Parameters.");
        }

        List<Package> retVal = new List<Package>();

        Random r = new Random();

        for (int i = 0; i < tripleCount; i++)
        {
            UInt16 port = (UInt16)r.Next(21, 800);

            // The exclusive upper bound skips the last tube, which CreateTubes makes the WAN tube.
            // The loop redraws until the destination tube differs from the source.
            uint intIpAdressSource = tubes[r.Next(0, tubes.Count - 1)].IpAdress;
            uint intIpAdressdest = intIpAdressSource;
            while (intIpAdressdest == intIpAdressSource)
            {
                intIpAdressdest = tubes[r.Next(0, tubes.Count - 1)].IpAdress;
            }

            Adress source = new Adress(intIpAdressSource, port);
            Adress dest = new Adress(intIpAdressdest, port);

            retVal.Add(new Package(source, dest));
        }

        // Each pass adds an outgoing packet and its incoming reply, sharing the same Adress
        // objects. The result is internal packets followed by outgoing/incoming pairs, 3 ×
        // tripleCount in total.
        for (int j = 0; j < tripleCount; j++)
        {
            uint intIpAdress = tubes[r.Next(0, tubes.Count - 1)].IpAdress;
            uint extIpAdress = IpUtils.generateRandomExternalIP();
            UInt16 port = (UInt16)r.Next(0, 300);

            Adress intAdress = new Adress(intIpAdress, port);
            Adress extAdress = new Adress(extIpAdress, port);

            retVal.Add(new Package(intAdress, extAdress));
            // NatTable.GenerateTableEntries later replaces this packet's Destination property
            // without changing intAdress. The outgoing packet's Source and the NAT entry's
            // internal side therefore stay one object.
            retVal.Add(new Package(extAdress, intAdress));
        }

        return retVal;
    }

    public static List<Package> CreateEmptyPackages(int count)
    {
        List<Package> packages = new List<Package>();
        for (int i = 0; i < count; i++)
        {
            // null converts to neither bool overload, so this calls the two-address constructor.
            // GetNextPackage fills these packets later.
            packages.Add(new Package(null, null));
        }
        return packages;
    }
}
