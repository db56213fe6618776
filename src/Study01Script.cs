using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Diagnostics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Study01Script : MonoBehaviour
{
    public List<GameObject> UiTubes = new List<GameObject>();
    public GameObject PackagePrefab;
    public StatusScript statusScript;
    public Text progressText;
    private int packageNumber = 0;
    private float startTime;
    private float startTimer = 3f;
    
    public List<String> Log = new List<string>();

    // Start is called before the first frame update
    void Start()
    {
        statusScript.Clear();
    }
    
    // Update is called once per frame
    void Update()
    {
        // While no run exists, a countdown of startTimer (3 s) runs before StartRun is called.
        if (Run.CurrentRun == null)
        {
            if (startTimer > 0)
            {
                startTimer -= Time.deltaTime;
            }
            else
            {
                StartRun();
            }
        }
    }

    /// <summary>
    /// Start a new Run of Study01
    /// This method creates a new Run and subscribes to its events
    /// Spawns the first Package
    /// </summary>
    public void StartRun()
    {
        Run newRun = generateStudy01Run();
        //connect gata-objects and game-objects
        for (int i = 0; i < 5; i++) {
            this.UiTubes[i].GetComponent<TubeScript>().SetTube(newRun.Tubes[i]);  
        }

        //Subscribe to events in run to manage respawn
        newRun.CorrectPackagePlacement += (object obj, RunEventArgs args) =>
        {
            this.SpawnNextPackage();
        };
        
        //Subscribe to events in run to track them
        newRun.CorrectPackagePlacement += this.HandleRunEvent;

        newRun.WrongPackagePlacement += (object obj, RunEventArgs args) =>
        {
            this.BouncePackage(obj);
        };
        // Handlers are attached to every run event, and HandleRunEvent is attached to package
        // events as well.
        newRun.WrongPackagePlacement += this.HandleRunEvent;
        newRun.RunStarted += this.HandleRunEvent;
        newRun.RunFinished += this.HandleRunEvent;
        
        
        // Trigger Run Start
        newRun.Start();

        //Status Display
        startTime = Time.realtimeSinceStartup; 
        statusScript.Clear();
        statusScript.ShowISPInfo();
        statusScript.ShowExternalIP();
        statusScript.ShowCurrentNatInfo();        
        SpawnNextPackage();
    }
    
    // Bounces a package from its currently assigned tube
    private void BouncePackage(object obj)
    {
        var t = (obj as Tube);
        var p = Run.CurrentRun.CurrentPackage;
        SpawnPackageFromTube(p, t);
    }
    
    // Spawn the next Package from its next Tube
    // Because this is the Study-Run, the order of the packages is predetermined
    private void SpawnNextPackage()
    {     
        statusScript.ShowAll();
        packageNumber++;
        // The total of 21 matches the number of packages added in generateStudy01Run.
        progressText.text = packageNumber + "/21";
        Run currentRun = Run.CurrentRun;
        
        //create new game object
        Package package = currentRun.GetNextPackage();

        if (package != null)
        {
            //find matching tube
            Tube t = null;
            if (Run.CurrentRun.Tubes.Any(tube => tube.IpAdress == package.Source.IpAdress))
            {
                t = Run.CurrentRun.Tubes.First(tube => tube.IpAdress == package.Source.IpAdress); 
            }
            else
            {
                t = Run.CurrentRun.Tubes.Last();
            }
            SpawnPackageFromTube(package, t);
        }
        else
        {
            EndRun();
        }
    }

    // Instantiate a Frontend Game-Object representing a Package
    private void SpawnPackageFromTube(Package p, Tube t)
    {
        //mute collider for some time
        int tubeIndex = Run.CurrentRun.Tubes.IndexOf(t);
        GameObject uiTube = UiTubes[tubeIndex];
        
        // The spawning tube's collider is muted here with 1, where the other scenes use 2.
        uiTube.GetComponent<TubeScript>().MuteCollider(1);
        PackageScript pScript = Instantiate(PackagePrefab).GetComponent<PackageScript>();
        pScript.SetDataPackage(p);
        pScript.StartFromTube(uiTube);
        // The handlers are attached to each new package object, including packages spawned by
        // bounces.
        pScript.PackageGripped += HandleRunEvent;
        pScript.PackageThrown += HandleRunEvent;
        pScript.PackageRespawn += HandleRunEvent;
    }
    
    // Handler for events of the Study
    // Adds one line per event to the Log: time;type;source;destination;tube
    private void HandleRunEvent(object sender, RunEventArgs e){
        string line = Time.realtimeSinceStartup + ";" + e.Type;
        if (e.Package is Package p)
        {
            line += ";" + IpUtils.ConvertAdressToString(p.Source) + ";" + IpUtils.ConvertAdressToString(p.Destination);
        }
        if (e.Tube is Tube t)
        {
            line += ";" + IpUtils.ConvertUIntToString(t.IpAdress);
        }
        Log.Add(line);
    }
    
    // Handler for the #run end# event
    // Computes the internet speed experienced during the run and displays it to the user
    // Saves the log to disk
    void EndRun()
    {
        // The elapsed time is split over a fixed 10 rather than the package count. For example, 40
        // s gives 4 s and 250 / 4 = 62.5 shown as "Mbit".
        var timeDif = (Time.realtimeSinceStartup- startTime)/10;
        var fakeMbitPerSeconds = 250/timeDif;
        string statusString = "Internetgeschwindigkeit: \n";
        statusString +=  (fakeMbitPerSeconds).ToString("F1")+"Mbit";
        statusScript.FinishGame(statusString);
        progressText.text = string.Empty;

        // Savs the log to disk for later evaluation
        StreamWriter writer = new StreamWriter("Temp/" + "Run-" + DateTime.Now.ToString("dd-MM_hh-mm")+".txt", false);
        foreach(string line in Log){
            writer.WriteLine(line);
        }
        writer.Close();
    }
    
    /// <summary>
    /// Factory-Method for a predetermined Run-File parsed for the Study01
    /// </summary>
    /// <returns>A new Run</returns>
    private Run generateStudy01Run(){
        // The Run is built only for its tubes, external address and player. Its generated packages
        // are cleared, and the fixed list below replaces them.
        Run run = new Run(0, 5, 1,null);
        run.Player.Name = "Study01-"+DateTime.Now.Ticks.ToString();
        run.Packages.Clear();

        // Template for the order of the packages and destination ports
        List<Adress> serverAdresses = new List<Adress>
        {
            new Adress(IpUtils.getUInt32FromIPAdress("172.217.20.109"), 81), //Google 2 (Maps)
            new Adress(IpUtils.getUInt32FromIPAdress("66.220.149.25"), 21), // Facebook 1 (FTP)
            new Adress(IpUtils.getUInt32FromIPAdress("208.65.153.238"), 21), //Wikipedia 1 (FTP)
            new Adress(IpUtils.getUInt32FromIPAdress("66.220.149.25"), 80), //Facebook 1 (HTTP)
            new Adress(IpUtils.getUInt32FromIPAdress("208.65.153.238"), 81), //Wikipedia 2 (News)
            new Adress(IpUtils.getUInt32FromIPAdress("66.220.149.25"), 250), //Facebook 3 (Mail)
            new Adress(IpUtils.getUInt32FromIPAdress("172.217.20.109"), 21) //Google 1 (Search)
        };
        // serverAdresses holds fixed outside IPs and ports. clientAdresses and directAdresses use the
        // run's own tube IPs, so they depend on Tubes being created by the Run constructor.
        List<Adress> clientAdresses = new List<Adress>
        {
            new Adress(run.Tubes[0].IpAdress, 81), //Google 2 (Maps)
            new Adress(run.Tubes[2].IpAdress, 21), // Facebook 1 (FTP)
            new Adress(run.Tubes[1].IpAdress, 21), //Wikipedia 1 (FTP)
            new Adress(run.Tubes[3].IpAdress, 80), //Facebook 1 (HTTP)
            new Adress(run.Tubes[1].IpAdress, 81), //Wikipedia 2 (News)
            new Adress(run.Tubes[1].IpAdress, 250), //Facebook 3 (Mail)
            new Adress(run.Tubes[2].IpAdress, 20), //Google 1 (Search)
        };
        List<Adress> directAdresses = new List<Adress>
        {
            new Adress(run.Tubes[0].IpAdress, 21), //Facebook 1 (FTP)
            new Adress(run.Tubes[1].IpAdress, 21), //Wikipedia 1 (FTP)
            new Adress(run.Tubes[0].IpAdress, 81), //Google 2 (Maps)
            new Adress(run.Tubes[2].IpAdress, 81), //Wikipedia 2 (News)
            new Adress(run.Tubes[2].IpAdress, 51), //Google 3
            new Adress(run.Tubes[1].IpAdress, 51), //Facebook 2
            new Adress(run.Tubes[1].IpAdress, 80), //Wikipedia 3
            new Adress(run.Tubes[2].IpAdress, 80), //Google 1 (Search)
            new Adress(run.Tubes[3].IpAdress, 81), //Facebook 3 (Mail)
            new Adress(run.Tubes[0].IpAdress, 81), //Google 2 (Maps)
            new Adress(run.Tubes[0].IpAdress, 21), //Facebook 1 (FTP)
            new Adress(run.Tubes[3].IpAdress, 21), //Wikipedia 1 (FTP)
            new Adress(run.Tubes[0].IpAdress, 51), //Google 3
            new Adress(run.Tubes[2].IpAdress, 51) //Facebook 2
        };
        //Add packages C -> R
        run.Packages.Add(new Package(directAdresses[0],directAdresses[1]));
        // Packages are added in play order, because SpawnNextPackage takes them in sequence. The
        // counts are 2 + 4 + 7 + 3 + 2 + 2 + 1 = 21.
        run.Packages.Add(new Package(directAdresses[2],directAdresses[3]));
        //Add round "1": packages R -> C, then C -> R
        run.Packages.Add(new Package(clientAdresses[0],serverAdresses[0]));
        run.Packages.Add(new Package(clientAdresses[1],serverAdresses[1]));
        // In each round a pair is first sent tube-to-outside and then mirrored back with the same
        // two addresses.
        run.Packages.Add(new Package(serverAdresses[0],clientAdresses[0]));
        run.Packages.Add(new Package(serverAdresses[1],clientAdresses[1]));
        //Add round 2
        run.Packages.Add(new Package(clientAdresses[2],serverAdresses[2]));
        run.Packages.Add(new Package(clientAdresses[3],serverAdresses[3]));
        run.Packages.Add(new Package(clientAdresses[4],serverAdresses[4]));
        run.Packages.Add(new Package(clientAdresses[5],serverAdresses[5]));
        run.Packages.Add(new Package(serverAdresses[2],clientAdresses[2]));
        run.Packages.Add(new Package(serverAdresses[3],clientAdresses[3]));
        run.Packages.Add(new Package(clientAdresses[6],serverAdresses[6]));
        //Add packages C -> R
        run.Packages.Add(new Package(directAdresses[4],directAdresses[5]));
        run.Packages.Add(new Package(directAdresses[6],directAdresses[7]));
        run.Packages.Add(new Package(directAdresses[8],directAdresses[9]));
        //Add round 3
        run.Packages.Add(new Package(serverAdresses[4],clientAdresses[4]));
        run.Packages.Add(new Package(serverAdresses[5],clientAdresses[5]));
        //Add packages C -> R
        run.Packages.Add(new Package(directAdresses[10],directAdresses[11]));
        run.Packages.Add(new Package(directAdresses[12],directAdresses[13]));
        //Add round 4
        run.Packages.Add(new Package(serverAdresses[6],clientAdresses[6]));
        
        //configure NatBackend
        NatTable.Entries = NatTable.GenerateTableEntries(run.Packages, run.Tubes, run.ExternalAdress);
        // The panel shows only the mappings that this run's outgoing packets reveal.
        NatTable.CurrentEntries = new List<NatTableEntry>();
        return run;
    }
}
