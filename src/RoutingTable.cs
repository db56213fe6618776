using UnityEngine;
using System.Collections.Generic;

public static class RoutingTable
{
    public static List<RoutingTableEntry> Entries { get; set; } = new List<RoutingTableEntry>();

    public static List<RoutingTableEntry> GenerateTableEntries()
    {
        Entries = new List<RoutingTableEntry>();
        // One catch-all rule: every source address from 0 to the maximum routes to the WAN
        // address.
        Entries.Add(new RoutingTableEntry { SourceFrom = 0, SourceTo = IpUtils.getUInt32FromIPAdress("255.255.255.255"), Destination = IpUtils.WAN });

        return Entries;
    }
}
