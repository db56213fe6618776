/*
 * A named player whose score Run lowers on wrong placements.
 */
using System;

public class Player
{
    public string Name { get; set; }
    public UInt32 Score { get; set; }
}
