/*
 * A drop target: either a client with an internal address or the WAN tube, which is built last.
 * HandlePackage judges a packet against this tube and raises a correct or wrong event with the
 * kind string Run reacts to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Tube
{
	public uint IpAdress { get; set; }
	public object Client { get; set; }

	public event EventHandler<RunEventArgs> CorrectPackageRecieved;
	public event EventHandler<RunEventArgs> WrongPackageRecieved;

	public void HandlePackage(Package p)
	{
		if (this.IpAdress == p.Destination.IpAdress)
		{
			CorrectPackageRecieved?.Invoke(this, new RunEventArgs("Correct Direct", p, this));
			return;
		}
		
		// Matches the full gateway address including port, and the entry's internal IP must be
		// this tube. For example, a packet to port 6001 fits only the tube named in that entry.
		if (NatTable.Entries.Any(e => (e.ExternalAdress.Equals(p.Destination) && e.InternalAdress.IpAdress == IpAdress)))
        {
			CorrectPackageRecieved?.Invoke(this, new RunEventArgs("Correct Incoming", p, this));
			return;
		}
		// Outgoing is correct only on the last (WAN) tube, and only for destinations that are
		// neither a tube nor the external address.
		if (Run.CurrentRun.Tubes.All(t => (t.IpAdress != p.Destination.IpAdress)) && Run.CurrentRun.ExternalAdress != p.Destination.IpAdress && Run.CurrentRun.Tubes.Last() == this)
		{
			CorrectPackageRecieved?.Invoke(this, new RunEventArgs("Correct Outgoing", p, this));
			return;
		}
		if (p.Destination.StrAdress.Contains("192.168."))
        {
			WrongPackageRecieved?.Invoke(this, new RunEventArgs("Wrong Direct", p, this));
			return;
		}
		if (p.Destination.IpAdress == Run.CurrentRun.ExternalAdress)
        {
			WrongPackageRecieved?.Invoke(this, new RunEventArgs("Wrong Incoming", p, this));
			return;
		}

		WrongPackageRecieved?.Invoke(this, new RunEventArgs("Wrong Outgoing", p, this));
	}

    public static List<Tube> CreateTubes(int tubeCount)
    {
        List<Tube> retVal = new List<Tube>();
        // Creates tubeCount − 1 clients plus WAN, so a tubeCount of 4 gives Client0 to Client2 and
        // WAN.
        for (int i = 0; i < tubeCount-1; i++)
        {
            retVal.Add(new Tube { Client = ("Client" + i), IpAdress = IpUtils.createInternalIPAdress()});
        }
        retVal.Add(new Tube { Client = ("WAN"), IpAdress = IpUtils.WAN });
        return retVal;
    }
}
