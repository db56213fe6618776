/*
 * Pairs an internal address with its gateway address and port.
 */
using UnityEngine;

public class NatTableEntry 
{
    public Adress InternalAdress { get; set; }
    public Adress ExternalAdress { get; set; }
}
