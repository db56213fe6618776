using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Animui;
using BezierSolution;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

// Controlls the TUTORIAL mode of the game
public class RunTutorialController : MonoBehaviour
{
    // Collection of Tubes displayed to the user
    public List<GameObject> UiTubes = new List<GameObject>();
    
    // GameObject representing the Data Package
    public GameObject PackagePrefab;
    public StatusScript statusScript;
     
    // Manages the sequence of individual Tutorial steps
    public TutorialManager TutorialManager;
    // Reference to the Tutorial agent which explains the game ingame
    public TutorialAgent TutorialAgent;

    // Text used to display instructions to user
    public TMP_Text InstructionText;
    private PlopUpGraphical InstructionTextPlopUp;

    // Configuration of Tutroial
    private int packageCount = 0;
    private int speed = 10;
    private int tubeCount = 5;
    
    // Trackers
    private float startTime;
    private Player player;
    private bool packageCorrectlyDelivered = false;

    private void Awake()
    {
        InstructionTextPlopUp = InstructionText.GetComponent<PlopUpGraphical>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Outside TUTORIAL mode the agent and this controller are removed, so no tutorial logic
        // runs in other modes.
        if (StartArguments.Instance.mode == StartArguments.StartMode.TUTORIAL)
        {
            StartCoroutine(RunTutorialRoutine());
        }
        else
        {
            Destroy(this.TutorialAgent.gameObject);
            Destroy(this.gameObject);
        }
        
    }

    // Main routine
    // Dictates the game-object and backend behaviour in the different Tutorial steps
    private IEnumerator RunTutorialRoutine()
    {
        //Determine if and how many packages should be spawned in the individuals steps
        //Creates new run with a few packages, if necessary
        foreach (TutorialStep step in this.TutorialManager.steps)
        {
            // Each step that spawns a package adds one package to the run, so the run holds
            // exactly as many packages as the tutorial spawns.
            if(step.Class == TutorialStepClass.SpawnPackage ||  step.Class == TutorialStepClass.SpawnAndDeliverPackage){
                packageCount++;
            }
        }
        
        // A run is created only when some step spawns a package, because the package steps use
        // Run.CurrentRun.
        if (packageCount > 0)
        {
            StartRun();
        }
        
        //Iterate over steps in tutorial manager
        for (int i = 0; i < this.TutorialManager.steps.Length; i++)
        {
            //Move the agent character to the frontend-object representing the step
            //Move the character to its desired location
            this.TutorialAgent.DesiredLocation = this.TutorialManager.steps[i].transform.position;
            
            //Play the new sound from the manager
            if (this.TutorialManager.steps[i].Sound != null)
            {
                this.TutorialAgent.Source.clip = this.TutorialManager.steps[i].Sound;
                this.TutorialAgent.Source.Play();
            }
            
            //Save starttime of step
            float stepStartTime = Time.time;
            //Display the current step's text
            InstructionText.text = this.TutorialManager.steps[i].Text;
            // An empty text clears the instruction without playing the pop-up animation.
            if (this.TutorialManager.steps[i].Text != "")
            {
                InstructionTextPlopUp.PlayAnimation();
            }
            
            //Determine how to proceed
            switch (this.TutorialManager.steps[i].Class)
            {
                case TutorialStepClass.Timed:
                    // wait the designated time
                    yield return new WaitForSeconds(this.TutorialManager.steps[i].TimeInSeconds);
                    break;
                case TutorialStepClass.ButtonPress:
                    // activate the buttons listened to in this step
                    foreach (InputActionReference ia in this.TutorialManager.steps[i].ListenToAction)
                    {
                        ia.action.Enable();
                    }
            
                    // check if any of these buttons are pressed by repeatedly polling them
                    bool buttonPressed = false;
                    // The selected actions are polled once per frame. The loop ends on the first
                    // frame any of them is pressed down, so a button still held from an earlier
                    // step does not count.
                    while (!buttonPressed)
                    {
                        foreach (InputActionReference ia in this.TutorialManager.steps[i].ListenToAction)
                        {
                            // if a button is pressed we proceed
                            if (ia.action.WasPressedThisFrame())
                            {
                                buttonPressed = true;
                                break;
                            }
                        }

                        if (!buttonPressed)
                            yield return null;
                    }
                    // wait until the designated time is over (relative to when the step started)
                    yield return new WaitForSeconds(Mathf.Max(0,this.TutorialManager.steps[i].TimeInSeconds - (Time.time - stepStartTime)));
                    break;
                // The listener added here is removed only by a following DeliverPackage step, so a
                // SpawnPackage step should be followed by one.
                case TutorialStepClass.SpawnPackage:
                    packageCorrectlyDelivered = false;
                    
                    //Setup listeners
                    Run.CurrentRun.CorrectPackagePlacement += PackageCorrectlyDelivered;
                    
                    //spawn next package with configuration in step
                    this.SpawnNextPackage(this.TutorialManager.steps[i].SpawnPackageConfiguration);
                    // wait until the designated time is over
                    yield return new WaitForSeconds(this.TutorialManager.steps[i].TimeInSeconds);
                    break;
                // This waits on the flag set by the listener from the earlier SpawnPackage step.
                case TutorialStepClass.DeliverPackage:
                    // wait until the correct delivery event happens
                    while (!packageCorrectlyDelivered)
                    {
                        yield return null;
                    }
                    
                    //Remove listeners
                    Run.CurrentRun.CorrectPackagePlacement -= PackageCorrectlyDelivered;
                    
                    // wait until the designated time is over (relative to when the step started)
                    yield return new WaitForSeconds(Mathf.Max(0,this.TutorialManager.steps[i].TimeInSeconds - (Time.time - stepStartTime)));
                    break;
                case TutorialStepClass.SpawnAndDeliverPackage:
                    // The flag is reset before spawning, so a delivery from an earlier step does
                    // not end this wait.
                    packageCorrectlyDelivered = false;
                    
                    //Setup listeners
                    Run.CurrentRun.CorrectPackagePlacement += PackageCorrectlyDelivered;
                    
                    //spawn next package with configuration in step
                    this.SpawnNextPackage(this.TutorialManager.steps[i].SpawnPackageConfiguration);
                    
                    // wait until the correct delivery event happens
                    while (!packageCorrectlyDelivered)
                    {
                        yield return null;
                    }
                    
                    //Remove listeners
                    Run.CurrentRun.CorrectPackagePlacement -= PackageCorrectlyDelivered;
                    
                    // wait until the designated time is over (relative to when the step started)
                    yield return new WaitForSeconds(Mathf.Max(0,this.TutorialManager.steps[i].TimeInSeconds - (Time.time - stepStartTime)));
                    break;
                // The step's Text is used as a method name, and SendMessage calls it on this
                // GameObject's components, for example BackToMenu.
                case TutorialStepClass.SendMessageToSceneController:
                    // send message with name = StepText to this scene's scene-controller
                    SendMessage(this.TutorialManager.steps[i].Text);
                    // wait until the designated time is over
                    yield return new WaitForSeconds(this.TutorialManager.steps[i].TimeInSeconds);
                    break;
                default:
                    break;
            }
            // Moving to the next step waits until the end of the current frame.
            yield return new WaitForEndOfFrame();
        }
    }
    
    // Returns to the main menu
    public void BackToMenu()
    {
        SceneManager.LoadScene(0);
    }
    
    // Handler for passing the correct delivery event from game-object to backend
    public void PackageCorrectlyDelivered(System.Object sender, RunEventArgs e)
    {
        packageCorrectlyDelivered = true;
    }
    
        /// <summary>
    /// Start a new Run of Game
    /// This method creates a new Run and subscribes to its events
    /// Spawns the first Package
    /// </summary>
    public void StartRun()
    {
        //create run with configured parameters
        Run newRun = new Run(speed, tubeCount, packageCount, player);

        // csonnect gata-objects and game-objects
        if (this.UiTubes.Count != tubeCount)
        {
            throw new System.Exception("Number of Tubes differes between Front- and Backend");
        }
        
        for (int i = 0; i < tubeCount; i++) {
            this.UiTubes[i].GetComponent<TubeScript>().SetTube(newRun.Tubes[i]);  
        }

        //Subscribe to events in run to manage respawn
        newRun.WrongPackagePlacement += (object obj, RunEventArgs args) =>
        {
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
    }
    
    // Bounces a package from its currently assigned tube
    private void BouncePackage(object obj)
    {
        var t = (obj as Tube);
        var p = Run.CurrentRun.CurrentPackage;
        SpawnPackageFromTube(p, t);
    }

    private void SpawnNextPackage(Difficulty difficulty)
    {
        Run currentRun = Run.CurrentRun;
        // set right difficulty parameter for this step
        currentRun.HasMutableParameters = true;
        currentRun.DifficultyParameter = difficulty;
        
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
            this.SpawnPackageFromTube(package, t);
        }
    }
    
    // Spawns an individual game-object representing a data package
    // Configures its owning tube
    private void SpawnPackageFromTube(Package p, Tube t)
    {
        
        int tubeIndex = Run.CurrentRun.Tubes.IndexOf(t);
        // save frontend-object sharing same ip adress as backend-tube
        GameObject uiTube = UiTubes[tubeIndex];
        
        uiTube.GetComponent<TubeScript>().MuteCollider(2);
        PackageScript pScript = Instantiate(PackagePrefab).GetComponent<PackageScript>();
        pScript.SetDataPackage(p);
        pScript.StartFromTube(uiTube);
    }

    void EndRun()
    {
        // Same speed display as the run scene, averaged over the tutorial's packageCount. If
        // packageCount is 0, the time per package is infinite.
        var timeDif = (Time.realtimeSinceStartup- startTime)/packageCount;
        var fakeMbitPerSeconds = 250/timeDif;
        string statusString = "Internetgeschwindigkeit: \n";
        statusString +=  (fakeMbitPerSeconds).ToString("F1")+"Mbit";
        statusScript.FinishGame(statusString);
        StartCoroutine(SwitchToMenuScene());
    }

    IEnumerator SwitchToMenuScene()
    {
        yield return new WaitForSeconds(5);
        SceneManager.LoadSceneAsync(0,LoadSceneMode.Single);
    }
}
