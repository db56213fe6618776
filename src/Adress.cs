/*
 * Holds one IPv4 address as a number together with a port, and keeps a dotted string that always
 * matches the number.
 */
using UnityEngine;
using System;

public class Adress 
{
    private uint ipAdress;
	public uint IpAdress
    {
        get
        {
            return ipAdress;
        }
        // Setting the number also rebuilds StrAdress, so the two never drift apart.
        set
        {
            ipAdress = value;
            StrAdress = IpUtils.ConvertUIntToString(IpAdress);
        }
    }

    public UInt16 Port { get; set; }
    public string StrAdress { get; private set; }

    public Adress(uint adress = 0, UInt16 port = 0)
    {
        IpAdress = adress;
        Port = port;
    }

    public string getStrAdressWithPort()
    {
        string port = "";
        // Ports below 100 get one trailing space, so port 80 yields "a.b.c.d:80 ".
        if (Port < 100)
        {
            port = " ";
        }
        return StrAdress + ":" + Port.ToString() + port;
    }

    public bool Equals(Adress other)
    {
        return other.IpAdress == this.IpAdress && other.Port == this.Port;
    }
}
