using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Diagnostics;
using UnityEngine.SceneManagement;

public class RunSceneControllerScript : MonoBehaviour
{
    public List<GameObject> UiTubes = new List<GameObject>();
    public GameObject PackagePrefab;
    public StatusScript statusScript;
    private int speed = 10;
    private int tubeCount = 5;
    private int packageCount = 5;
    private float startTime;
    private Player player;
    private float startTimer;

    // Start is called before the first frame update
    void Start()
    {
        // The run only starts in RANDOM mode, and Invoke delays the start by startTimer seconds.
        if (StartArguments.Instance.mode == StartArguments.StartMode.RANDOM)
        {
            Invoke("StartRun",startTimer);
        }
    }

    // Start a new Run of Game
    // This method creates a new Run and subscribes to its events
    // Spawns the first Package
    public void StartRun()
    {
        //create run with configured parameters
        Run newRun = new Run(speed, tubeCount, packageCount, player);

        //connect gata-objects and game-objects
        if (this.UiTubes.Count != tubeCount)
        {
            throw new System.Exception("Number of Tubes differes between Front- and Backend");
        }
        
        // UiTubes[i] is paired with newRun.Tubes[i], so the scene's tube order must match the
        // backend's tube order.
        for (int i = 0; i < tubeCount; i++) {
            this.UiTubes[i].GetComponent<TubeScript>().SetTube(newRun.Tubes[i]);  
        }

        //Subscribe to events in run to manage respawn
        newRun.CorrectPackagePlacement += (object obj, RunEventArgs args) =>
        {
            // Each correct placement spawns the next package. When no package is left,
            // SpawnNextPackage ends the run instead.
            this.SpawnNextPackage();
        };

        newRun.WrongPackagePlacement += (object obj, RunEventArgs args) =>
        {
            // The sender of a wrong placement is the Tube that got the package. The current
            // package is re-spawned from that tube.
            this.BouncePackage(obj);
        };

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

    private void BouncePackage(object obj)
    {
        Tube t = (obj as Tube);
        Package p = Run.CurrentRun.CurrentPackage;
        SpawnPackageFromTube(p, t);
    }

    private void SpawnNextPackage()
    {     
        Run currentRun = Run.CurrentRun;
        
        //create new game object
        Package package = currentRun.GetNextRandomPackage();

        if (package != null)
        {
            //find matching tube
            Tube t = null;
            // Packages come out of the tube whose IP equals the package source. If no tube
            // matches, the last tube is used.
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

    private void SpawnPackageFromTube(Package p, Tube t)
    {
        // The tube's backend index selects its scene object, which relies on the pairing made in
        // StartRun.
        int tubeIndex = Run.CurrentRun.Tubes.IndexOf(t);
        GameObject uiTube = UiTubes[tubeIndex];
        
        // The spawning tube's collider is muted before the new package is released from it.
        uiTube.GetComponent<TubeScript>().MuteCollider(2);
        PackageScript pScript = Instantiate(PackagePrefab).GetComponent<PackageScript>();
        pScript.SetDataPackage(p);
        pScript.StartFromTube(uiTube);
    }

    void EndRun()
    {
        // This is average seconds per package. For example, 20 s over 5 packages gives 4 s each,
        // and 250 / 4 = 62.5 shown as "Mbit".
        var timeDif = (Time.realtimeSinceStartup- startTime)/packageCount;
        var fakeMbitPerSeconds = 250/timeDif;
        string statusString = "Internetgeschwindigkeit: \n";
        statusString +=  (fakeMbitPerSeconds).ToString("F1")+"Mbit";
        statusScript.FinishGame(statusString);
        StartCoroutine(SwitchToMenuScene());
    }

    IEnumerator SwitchToMenuScene()
    {
        // The result stays on screen for 5 seconds before scene 0 is loaded.
        yield return new WaitForSeconds(5);
        SceneManager.LoadSceneAsync(0,LoadSceneMode.Single);
    }
}
