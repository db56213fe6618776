/*
 * Sets up and drives one game round. The constructors build tubes, the routing table, packets and
 * the NAT table, then subscribe to every tube's events. Start makes this the static CurrentRun,
 * which Tube.HandlePackage reads, so Start must come before any packet is handled. Drawn packets
 * leave Packages. Tube events adjust the score, grow CurrentEntries and are re-raised, with
 * RunFinished once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class Run
{
	public static Run CurrentRun;
	public List<Tube> Tubes { get; private set; }
	public List<Package> Packages { get; private set; }
	public Package CurrentPackage;

	public Player Player { get; private set; }
	public UInt32 ExternalAdress { get; private set; }
	public event EventHandler<RunEventArgs> RunStarted;
	public event EventHandler<RunEventArgs> CorrectPackagePlacement;
	public event EventHandler<RunEventArgs> WrongPackagePlacement;
	public event EventHandler<RunEventArgs> RunFinished;

	public bool HasMutableParameters;
	public int RunLength;

	public float SpeedParameter;
	public Difficulty DifficultyParameter;

	public Run(int speed, int tubeCount,  int packageTripleCount, Player p)
	{
		Player = p ?? new Player() { Name = "Player", Score = 0 };
		ExternalAdress = IpUtils.EXT;

        // CreatePackages returns three packets per triple.
        RunLength = 3 * packageTripleCount;

		SpeedParameter = speed;

		Tubes = Tube.CreateTubes(tubeCount);
		RoutingTable.Entries = RoutingTable.GenerateTableEntries();

		Packages =
            Package.CreatePackages(packageTripleCount, Tubes);

        // Must follow CreatePackages, since it rewrites incoming packets' destinations to the
        // external address with ports from 6000.
        NatTable.Entries = NatTable.GenerateTableEntries(Packages, Tubes, ExternalAdress);
        
        HasMutableParameters = false;

        // Both properties now share one list, so additions to CurrentEntries also appear in
        // Entries.
        NatTable.CurrentEntries = NatTable.Entries;

		SubscribeToAllTubes();
	}

    public Run(int speed, int tubeCount, int RunLength)
    {
        Player = new Player() { Name = "DemoPlayer", Score = 0 };
        ExternalAdress = IpUtils.EXT;

        SpeedParameter = speed;

        Tubes = Tube.CreateTubes(tubeCount);
        RoutingTable.Entries = RoutingTable.GenerateTableEntries();

        // Packets start with null addresses, and GetNextPackage fills each one when drawn because
        // HasMutableParameters is true.
        Packages = Package.CreateEmptyPackages(RunLength);

        this.RunLength = RunLength;

        NatTable.Entries = NatTable.GenerateRandomTableEntries(5, Tubes, ExternalAdress);

        NatTable.CurrentEntries = NatTable.Entries;

        HasMutableParameters = true;

        SubscribeToAllTubes();
    }
	
	public void Start()
	{
		CurrentRun = this;
		RunStarted?.Invoke(this, new RunEventArgs("Run Started"));
	}

	private void SubscribeToAllTubes()
	{
		foreach (var t in Tubes)
		{
			t.CorrectPackageRecieved += OnCorrectPackageRecieved;
			t.WrongPackageRecieved += OnWrongPackageRecieved;
		}

	}

	private void OnWrongPackageRecieved(object sender, RunEventArgs e)
	{
		// Score is unsigned, so it is lowered only while above zero.
		if (Player.Score > 0)
			Player.Score--;
		WrongPackagePlacement?.Invoke(sender, e);
	}

	private void OnCorrectPackageRecieved(object sender, RunEventArgs e)
    {
        if (e.Type == "Correct Outgoing")
        {
            var package = e.Package as Package;
            // A correct outgoing packet reveals the NAT entry whose internal address and port
            // equal its source.
            if (NatTable.Entries.Any(o => o.InternalAdress.Equals(package.Source)))
            {
                var enr = NatTable.Entries.First(o => o.InternalAdress.Equals(package.Source));
                // CurrentEntries may be the list shared with Entries, so a mapping already there is
                // not added again.
                if (!NatTable.CurrentEntries.Contains(enr))
                    NatTable.CurrentEntries.Add(enr);
            }
        }
		CorrectPackagePlacement?.Invoke(sender, e);
		// Only a correct placement checks for the end, which comes once every packet has been
		// drawn.
		if (Packages.Count == 0)
		{
			RunFinished?.Invoke(this, new RunEventArgs("Run Finished"));
		}
	}

	public List<NatTableEntry> GetNATTable()
	{
		return NatTable.Entries;
    }

    public Package GetNextRandomPackage()
    {
        if (Packages.Count > 0)
        {
            // Integer Range excludes the maximum, so every index in the list can be picked.
            CurrentPackage = Packages[UnityEngine.Random.Range(0, Packages.Count)];
            Packages.Remove(CurrentPackage);
        }
        else
        {
            CurrentPackage = null;
        }
		return CurrentPackage;
    }

	public Package GetNextPackage()
	{
		if (Packages.Count > 0)
		{
			CurrentPackage = Packages[0];
			Packages.Remove(CurrentPackage);
			if (HasMutableParameters)
            {
                int difficulty = (int)DifficultyParameter;
                // Random (0) picks 1 to 3, because Range's maximum of 4 is excluded.
                if (difficulty == 0)
                    difficulty = UnityEngine.Random.Range(1, 4);
                switch (difficulty)
                {
                    case 1:
                        InitializeEasyPackage(CurrentPackage);
                        break;
                    case 2:
                        InitializeMediumPackage(CurrentPackage);
                        break;
                    case 3:
                        InitializeHardPackage(CurrentPackage);
                        break;
                    default:
                        break;
                }
            }
		}
		else
		{
			CurrentPackage = null;
		}
		
		return CurrentPackage;
	}

    private void InitializeHardPackage(Package p)
    {
        // Incoming: an external source sends to the gateway side of a random CurrentEntries
        // mapping, so that list must not be empty.
        NatTableEntry entry = NatTable.CurrentEntries[UnityEngine.Random.Range(0, NatTable.CurrentEntries.Count)];
        p.Source = IpUtils.generateRandomExternalAdress();
        p.Destination = entry.ExternalAdress;
    }

    private void InitializeMediumPackage(Package p)
    {
        // Outgoing: a non-WAN tube sends to a random external address, and both ends share a port
        // from 0 to 299.
        uint intIpAdress = Tubes[UnityEngine.Random.Range(0, Tubes.Count - 1)].IpAdress;
        uint extIpAdress = IpUtils.generateRandomExternalIP();
        UInt16 port = (UInt16)UnityEngine.Random.Range(0, 300);

        Adress intAdress = new Adress(intIpAdress, port);
        Adress extAdress = new Adress(extIpAdress, port);
        p.Source = intAdress;
        p.Destination = extAdress;
    }

    private void InitializeEasyPackage(Package p)
    {
        UInt16 port = (UInt16)UnityEngine.Random.Range(21, 800);

        uint intIpAdressSource = Tubes[UnityEngine.Random.Range(0, Tubes.Count - 1)].IpAdress;
        uint intIpAdressdest = intIpAdressSource;
        // Internal: the loop redraws until source and destination are two different non-WAN tubes.
        while (intIpAdressdest == intIpAdressSource)
        {
            intIpAdressdest = Tubes[UnityEngine.Random.Range(0, Tubes.Count - 1)].IpAdress;
        }

        Adress source = new Adress(intIpAdressSource, port);
        Adress dest = new Adress(intIpAdressdest, port);
        p.Source = source;
        p.Destination = dest;
    }
}

/// <summary>
/// Selects the packet kind GetNextPackage builds in a mutable run, with each value matching a case
/// in its switch.
/// </summary>
public enum Difficulty
    {
        Random = 0,
        Internal = 1,
        Outgoing = 2,
        Incoming = 3,
    }
