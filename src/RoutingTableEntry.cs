/*
 * A source address range, as IpUtils numbers, and its destination.
 */
using UnityEngine;

public class RoutingTableEntry
{
    public uint SourceFrom { get; set; }
    public uint SourceTo { get; set; }
    public uint Destination { get; set; }
}
