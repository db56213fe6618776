/*
 * Runs a scripted tutorial. It builds a five-tube run with three fixed packages, binds each run
 * tube to a UI tube, and spawns packages one at a time. A correct placement advances tutorialStage
 * and reveals more status information. A wrong placement sends the current package back out of the
 * tube that reported it. Later steps read the run back through Run.CurrentRun rather than a field.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InteractiveTutorialControllerScript : MonoBehaviour
{
    public StatusScript statusScript;
    public GameObject PackagePrefab;
    public List<GameObject> UiTubes = new List<GameObject>();
    
    int tutorialStage = 0;
    
    void Start()
    {   
        StartTutorial();
    }

    public void StartTutorial()
    {
        Run tutorialRun = CreateTutorialRun();
        
        // UiTubes is indexed by tube position, so it needs at least as many entries as the run has
        // tubes, here five, in the same order.
        for (int i = 0; i < tutorialRun.Tubes.Count; i++)
        {
            UiTubes[i].GetComponent<TubeScript>().SetTube(tutorialRun.Tubes[i]);
        }

        tutorialRun.CorrectPackagePlacement += (obj, args) => SpawnNextPackage();
        // The sender of a wrong placement is used as the tube the package bounces out of.
        tutorialRun.WrongPackagePlacement += (obj, args) => BouncePackage(obj);
        tutorialRun.Start();

        statusScript.Clear();
        SpawnFirstPackage();
    }

    void SpawnFirstPackage()
    {
        // Stage 0 means package 0 is in play; each correct placement increments this in
        // SpawnNextPackage.
        tutorialStage = 0;
        Package p = Run.CurrentRun.Packages[tutorialStage];
        Run.CurrentRun.CurrentPackage = p;
        
        GameObject package = GameObject.Instantiate(PackagePrefab);
        PackageScript script = package.GetComponent<PackageScript>();
        script.SetDataPackage(p);
        // The first package appears at the respawn point instead of coming out of a tube.
        script.Respawn();
    }


    Run CreateTutorialRun()
    {
        // The package slots 0 to 2 written below must exist in run.Packages.
        Run run = new Run(0, 5, 1, null);
        run.Player.Name = "Tutorial";
        Adress a1 = new Adress(run.Tubes[0].IpAdress, 81);
        Adress a2 = new Adress(run.Tubes[2].IpAdress, 81);
        
        // Package 0 travels between tubes 0 and 2 on port 81. Packages 1 and 2 pair a2 with a
        // false flag, in opposite argument order.
        run.Packages[0] = new Package(a1, a2);
        run.Packages[1] = new Package(a2, false);
        run.Packages[2] = new Package(false, a2);

        // Entries is built from the fixed packages, tubes and external address before any package
        // is played.
        NatTable.Entries = NatTable.GenerateTableEntries(run.Packages, run.Tubes, run.ExternalAdress);
        // The panel shows only the mappings that this run's outgoing packets reveal.
        NatTable.CurrentEntries = new List<NatTableEntry>();
        return run;
    }

    void BouncePackage(object obj)
    {
        Tube t = obj as Tube;
        // The current package is left unchanged, so the same package comes back out.
        Package p = Run.CurrentRun.CurrentPackage;

        SpawnPackageFromTube(p, t);
    }

    private void SpawnNextPackage()
    {
        tutorialStage++;
        Package p = null;
        // Stage 1 shows ISP info, and stage 2 shows the external IP and current NAT info, each
        // with its matching package. From stage 3 on, p stays null and the run ends.
        if (tutorialStage == 1)
        {
            p = Run.CurrentRun.Packages[tutorialStage];
            statusScript.ShowISPInfo();
        }
        else if(tutorialStage == 2)
        {
            p = Run.CurrentRun.Packages[tutorialStage];
            statusScript.ShowExternalIP();
            statusScript.ShowCurrentNatInfo();
        }
        
        if (p != null)
        {
            Tube tube;
            // The package leaves from the tube whose IP equals its source IP; if no tube matches,
            // it leaves from the last tube.
            if (Run.CurrentRun.Tubes.Any(t => t.IpAdress == p.Source.IpAdress))
            {
                tube = Run.CurrentRun.Tubes.First(t => t.IpAdress == p.Source.IpAdress);
            }
            else
            {
                tube = Run.CurrentRun.Tubes.Last();
            }
            
            Run.CurrentRun.CurrentPackage = p;
            SpawnPackageFromTube(p, tube);
        }
        else
        {
            EndRun();
        }
    }

    void SpawnPackageFromTube(Package p, Tube t)
    {
        int index = Run.CurrentRun.Tubes.IndexOf(t);
        GameObject tube = UiTubes[index];
        
        
        // Muting this tube's trigger for one second keeps the outgoing package from being caught
        // by the tube it leaves.
        tube.GetComponent<TubeScript>().MuteCollider(1);
        
        GameObject package = GameObject.Instantiate(PackagePrefab);
        PackageScript ps = package.GetComponent<PackageScript>();
        ps.SetDataPackage(p);

        ps.StartFromTube(tube);
    }

    void EndRun()
    {
        // Clearing CurrentPackage records that no package is in play before the finish message is
        // shown.
        Run.CurrentRun.CurrentPackage = null;
        string endMessage = "Gut gemacht!";
        statusScript.FinishGame(endMessage);
    }

}
