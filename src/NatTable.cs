/*
 * Builds NAT mappings that tie an internal address to the gateway address, each on its own port
 * counting up from 6000. GenerateTableEntries derives them from incoming packets and rewrites
 * those packets to target the gateway side. GenerateRandomTableEntries invents them from the
 * tubes. Run fills CurrentEntries as outgoing packets are placed, and may set both lists to one
 * shared list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public static class NatTable
{
    public static List<NatTableEntry> Entries { get; set; } = new List<NatTableEntry>();
    public static List<NatTableEntry> CurrentEntries { get; set; } = new List<NatTableEntry>();
    
    public static List<NatTableEntry> GenerateTableEntries(List<Package> packages, List<Tube> tubes, uint gateway)
    {
        List<NatTableEntry> returnValue = new List<NatTableEntry>();
        
        //get local ipadresses contained in tubelist
        List<uint> localIpAdresses = new List<uint>();
        foreach (var item in tubes)
        {
            localIpAdresses.Add(item.IpAdress);
        }

        //generate Entries for natTable(port 6000 - ...)
        UInt16 port = 6000;
        foreach (var p in packages)
        {
            // Only incoming packets qualify: the source is no tube and the destination is some
            // tube. With three such packets, the ports are 6000, 6001 and 6002.
            if (!(localIpAdresses.Any(c => p.Source.IpAdress == c)) && localIpAdresses.Any(c => p.Destination.IpAdress == c))
            {
                NatTableEntry entry = new NatTableEntry();
                entry.InternalAdress = p.Destination;
                entry.ExternalAdress = new Adress(gateway, port);
                // The packet now carries the gateway address, while the entry keeps the original
                // destination object as its internal side.
                p.Destination = entry.ExternalAdress;
                returnValue.Add(entry);
                port++;
            }
        }
        
        return returnValue;
    }

    public static List<NatTableEntry> GenerateRandomTableEntries(int count, List<Tube> tubes, uint gateway)
    {
        List<NatTableEntry> returnValue = new List<NatTableEntry>();

        //get local ipadresses contained in tubelist
        List<uint> localIpAdresses = new List<uint>();
        foreach (var item in tubes)
        {
            localIpAdresses.Add(item.IpAdress);
        }

        //generate Entries for natTable
        UInt16 port = 6000;
        for (int i = 0; i < count; i++)
        {
            Adress extAdress = new Adress(gateway, port);
            port++;

            // Unity's integer Range excludes its maximum, so the last tube is never chosen and
            // ports run from 21 to 799.
            returnValue.Add(new NatTableEntry { InternalAdress = new Adress(localIpAdresses[UnityEngine.Random.Range(0, localIpAdresses.Count - 1)], (UInt16)UnityEngine.Random.Range(21, 800)), ExternalAdress = extAdress });
        }

        return returnValue;
    }
}
