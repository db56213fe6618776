// The engine's part of the start: builds what each scene holds and wires the scene's events, as
// the engine's scene files would. The scenes and their art are not part of the project: objects
// here are plain, with blank materials and silent sounds; only the tutorial's spoken lines are a
// plain tone, so that the agent can be seen to talk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Animui;
using BezierSolution;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// Builds every scene by hand. Open registers the menu and game builders with the engine, then
/// either lets a load run one of them or calls another builder at once. The builders share Make,
/// Room and Packet, and they leave the tubes, hand, controllers and input actions in the public
/// static fields below.
/// </summary>
public static class Scenes
{
    // Where PackageScript puts a packet back
    public static readonly Vector3 SpawnPoint = new Vector3(8, 1.75f, -0.25f);
    /// <summary>
    /// Room refills this list and clears it first, so it always holds the five tubes of the last
    /// room built. Controllers get their own copies through ToList.
    /// </summary>
    public static List<GameObject> Tubes = new List<GameObject>();
    /// <summary>
    /// Room sets this to an object at SpawnPoint. Scenes built without Room leave it as it was, so
    /// it may still point at an earlier room's hand.
    /// </summary>
    public static GameObject Hand;
    /// <summary>
    /// Only StudieScene fills this, under the keys "left" and "right". Each device is also added to
    /// InputDevices.connected, which Engine.Reset empties.
    /// </summary>
    public static Dictionary<string, InputDevice> Controllers = new Dictionary<string, InputDevice>();
    /// <summary>
    /// Steps replaces this with a list that holds only the tutorial's A action.
    /// </summary>
    public static List<InputAction> Actions = new List<InputAction>();

    // Starts a scene: the menu and the game by their build index 0 and 1, as the code loads them.
    public static void Open(string scene)
    {
        // Reset also drops every registered scene builder, so the two registrations must come
        // after it. A builder runs only when a load of its index reaches the end of a frame.
        Engine.Reset();
        Engine.RegisterScene(0, MenuScene);
        Engine.RegisterScene(1, GameScene);
        // The engine keeps a Temp folder in the working folder
        Directory.CreateDirectory("Temp");
        // Only "menu" and "game" go through the scene loader. The other names build their objects
        // straight away in the current frame, and none of them builds the persistent container.
        switch (scene)
        {
            case "menu":
            case "game":
                // Loaded at the end of this frame, started in the next
                SceneManager.LoadScene(scene == "menu" ? 0 : 1);
                // This step ends the frame in which the load was asked for, so its end of frame
                // runs the builder. The new scene's scripts then get Awake and Start in the
                // closing step below.
                Engine.Step();
                break;
            case "interactive":
                InteractiveScene();
                break;
            case "study01":
                Study01Scene();
                break;
            case "studie":
                StudieScene();
                break;
            case "cannon":
                CannonScene();
                break;
            case "gamemanager":
                GameManagerScene();
                break;
            default:
                // When this throws, Reset has already emptied the scene, and no frame is stepped.
                throw new ArgumentException("Unbekannte Szene: " + scene);
        }
        // The closing step gives every script built so far Awake, OnEnable and Start before any
        // FixedUpdate or Update. Open therefore returns with the scene started: after one frame
        // for the scenes built directly, and after two for menu and game.
        Engine.Step();
    }

    /// <summary>
    /// Both buttons share the one SceneTransitionScript. Each button's sceneName is its own object
    /// name, "Run" or "Tutorial".
    /// </summary>
    static void MenuScene()
    {
        Container();
        GameObject transition = Make("Uebergang", Vector3.zero);
        SceneTransitionScript sceneTransition = transition.AddComponent<SceneTransitionScript>();
        sceneTransition.Animator = transition.AddComponent<Animator>();
        foreach (string name in new[] { "Run", "Tutorial" })
        {
            GameObject button = Make(name, Vector3.zero);
            button.AddComponent<MeshRenderer>();
            ChangeSceneButtonScript script = button.AddComponent<ChangeSceneButtonScript>();
            script.SceneTransition = sceneTransition;
            script.sceneName = name;
            script.idleMaterial = Blank("Knopf");
            script.activeMaterial = Blank("Knopf aktiv");
        }
    }

    // One scene for both modes: the run's controller and the tutorial's, each starting in its own.
    static void GameScene()
    {
        Container();
        (GameObject packet, StatusScript status) = Room();
        // The run controller and the tutorial controller share one packet prefab and one status
        // panel, while each gets its own copy of the tube list.
        RunSceneControllerScript run = Make("Spiel", Vector3.zero).AddComponent<RunSceneControllerScript>();
        run.UiTubes = Tubes.ToList();
        run.PackagePrefab = packet;
        run.statusScript = status;

        GameObject tutorial = Make("Tutorial", Vector3.zero);
        RunTutorialController controller = tutorial.AddComponent<RunTutorialController>();
        controller.UiTubes = Tubes.ToList();
        controller.PackagePrefab = packet;
        controller.statusScript = status;
        // The TutorialManager sits on the same object as the tutorial controller. Building its
        // steps also replaces Actions, so opening this scene is what sets the A action.
        controller.TutorialManager = tutorial.AddComponent<TutorialManager>();
        controller.TutorialManager.steps = Steps();
        // The instruction text stands at z = 3, between SpawnPoint (z = -0.25) and the row of
        // tubes (z = 7.25).
        GameObject instruction = Make("Anleitung", new Vector3(8, 2.5f, 3));
        controller.InstructionText = instruction.AddComponent<TMP_Text>();
        instruction.AddComponent<PlopUpGraphical>();
        GameObject agent = Make("Agent", new Vector3(5, 0, 3));
        controller.TutorialAgent = agent.AddComponent<TutorialAgent>();
        // The agent's AudioSource gets no clip here; the steps carry their own sounds.
        controller.TutorialAgent.Source = agent.AddComponent<AudioSource>();
        controller.TutorialAgent.Animator = agent.AddComponent<Animator>();
    }

    /// <summary>
    /// Each tuple gives a step's class, text, time in seconds and packet difficulty, in the order
    /// of the TutorialStep fields they are unpacked into. The step objects stand in a row at x = 2
    /// + 1.5 i, so the eighth step (i = 7) stands at x = 12.5.
    /// </summary>
    static TutorialStep[] Steps()
    {
        // One action is made here and shared: every step's ListenToAction refers to this same
        // action.
        InputAction buttonA = new InputAction("A");
        Actions = new List<InputAction> { buttonA };
        var steps = new (TutorialStepClass, string, float, Difficulty)[]
        {
            (TutorialStepClass.Timed, "Willkommen! Hier lernst du, wie ein Router Pakete weiterleitet.", 3, Difficulty.Random),
            (TutorialStepClass.ButtonPress, "Drücke A, wenn du bereit bist.", 1, Difficulty.Random),
            (TutorialStepClass.SpawnPackage, "Dieses Paket bleibt im Heimnetz: wirf es in das Rohr seines Ziels.", 1, Difficulty.Internal),
            (TutorialStepClass.DeliverPackage, "", 1, Difficulty.Random),
            (TutorialStepClass.SpawnAndDeliverPackage, "Dieses Paket will ins Internet: ab in das WAN-Rohr!", 1, Difficulty.Outgoing),
            (TutorialStepClass.SpawnAndDeliverPackage, "Die Antwort kommt zurück. Die NAT-Tabelle verrät, wohin sie gehört.", 1, Difficulty.Incoming),
            (TutorialStepClass.Timed, "Super, jetzt kennst du NAT!", 2, Difficulty.Random),
            (TutorialStepClass.SendMessageToSceneController, "BackToMenu", 0, Difficulty.Random),
        };
        return steps.Select((s, i) =>
        {
            // Step names count from 1, so index 0 becomes "Schritt 1".
            TutorialStep step = Make("Schritt " + (i + 1), new Vector3(2 + 1.5f * i, 0, 3)).AddComponent<TutorialStep>();
            (step.Class, step.Text, step.TimeInSeconds, step.SpawnPackageConfiguration) = s;
            // Only a step with empty text gets no sound, which here is only the DeliverPackage
            // step. Every other step, including the closing "BackToMenu" message step, gets 8000
            // samples alternating between 0.3 and -0.3, with 8000 passed as the third argument.
            step.Sound = s.Item2 == "" ? null : new AudioClip("Sprecher " + (i + 1), Enumerable.Range(0, 8000).Select(n => n % 2 == 0 ? 0.3f : -0.3f).ToArray(), 8000);
            step.ListenToAction = new[] { InputActionReference.Create(buttonA) };
            return step;
        }).ToArray();
    }

    static void InteractiveScene()
    {
        (GameObject packet, StatusScript status) = Room();
        // Like Study01Scene, this scene gives its controller the room's status panel, packet
        // prefab and a copy of the tubes.
        InteractiveTutorialControllerScript script = Make("Tutorial", Vector3.zero).AddComponent<InteractiveTutorialControllerScript>();
        script.statusScript = status;
        script.PackagePrefab = packet;
        script.UiTubes = Tubes.ToList();
    }

    static void Study01Scene()
    {
        (GameObject packet, StatusScript status) = Room();
        Study01Script script = Make("Studie 01", Vector3.zero).AddComponent<Study01Script>();
        script.statusScript = status;
        script.PackagePrefab = packet;
        script.UiTubes = Tubes.ToList();
        // The progress text sits 0.5 m above the status panel, which stands at (8, 3, 7.5).
        script.progressText = Make("Fortschritt", new Vector3(8, 3.5f, 7.5f)).AddComponent<Text>();
    }

    // Three pipes whose packets walk to a drop zone before the player, and two controllers.
    static void StudieScene()
    {
        // The dictionary is cleared first, so opening this scene again replaces both devices. Each
        // device is built from its side combined with the Controller flag.
        Controllers.Clear();
        foreach ((string name, InputDeviceCharacteristics side) in new[] { ("left", InputDeviceCharacteristics.Left), ("right", InputDeviceCharacteristics.Right) })
        {
            Controllers[name] = new InputDevice(side | InputDeviceCharacteristics.Controller);
            InputDevices.connected.Add(Controllers[name]);
        }
        StudieController studie = Make("Studie", Vector3.zero).AddComponent<StudieController>();
        studie.statusText = Make("Anzeige", new Vector3(0, 2, 3)).AddComponent<TextMesh>();
        (studie.pipeLong, studie.dropZoneLong, studie.bezierPointsLong, studie.prefabPacketLong) = Pipe("Lang", 6, -1);
        (studie.pipeMiddle, studie.dropZoneMiddle, studie.bezierPointsMiddle, studie.prefabPacketMiddle) = Pipe("Mittel", 4, 0);
        (studie.pipeShort, studie.dropZoneShort, studie.bezierPointsShort, studie.prefabPacketShort) = Pipe("Kurz", 2, 1);
    }

    /// <summary>
    /// The pipe is placed at (x, 1, length) and the drop zone at (x, 1, 0.5). The callers pass
    /// lengths 6, 4 and 2 at x = -1, 0 and 1, so the pipes Lang, Mittel and Kurz lie 5.5, 3.5 and
    /// 1.5 m beyond their drop zones.
    /// </summary>
    static (GameObject, GameObject, BezierSpline, GameObject) Pipe(string name, float length, float x)
    {
        GameObject pipe = Make("Rohr " + name, new Vector3(x, 1, length));
        GameObject dropZone = Make("Ablage " + name, new Vector3(x, 1, 0.5f));
        dropZone.AddComponent<XRSocketInteractor>();
        SphereCollider zone = dropZone.AddComponent<SphereCollider>();
        zone.radius = 0.3f;
        zone.isTrigger = true;
        dropZone.AddComponent<DestroyObject>();
        BezierSpline path = Make("Pfad " + name, pipe.transform.position).AddComponent<BezierSpline>();
        // The spline has just two points: the pipe's position first, then its drop zone's.
        path.points = new[] { pipe.transform.position, dropZone.transform.position };

        GameObject packet = Make("Paket " + name, pipe.transform.position);
        // The packet becomes a prefab right after it is made, so it is kept out of the scene and
        // only its clones are used.
        Engine.MakePrefab(packet);
        // The body is kinematic, so the engine's physics never makes the packet fall.
        packet.AddComponent<Rigidbody>().isKinematic = true;
        packet.AddComponent<XRBaseInteractable>();
        packet.AddComponent<DebugScript>();
        BezierWalkerWithSpeed walker = packet.AddComponent<BezierWalkerWithSpeed>();
        walker.speed = 2;
        // The walker starts disabled, so a packet stays at the pipe until something enables it.
        walker.enabled = false;
        RestartBezierWalker restart = packet.AddComponent<RestartBezierWalker>();
        // This subscription is made on the prefab. Engine.Instantiate remaps a delegate's target
        // to the clone's matching component, so each clone's walker calls that clone's own
        // RestartBezierWalker.
        walker.onPathCompleted += restart.PathFinished;
        return (pipe, dropZone, path, packet);
    }

    static void CannonScene()
    {
        GameObject ball = Make("Kugel", Vector3.zero);
        // Unlike the packets, the ball's body is not kinematic, so its clones fall and move under
        // the engine's physics.
        Engine.MakePrefab(ball);
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().radius = 0.1f;
        Make("Kanone", new Vector3(0, 1, 0)).AddComponent<Cannon>().cannonPrefab = ball;
    }

    static void GameManagerScene()
    {
        // Builds five bare tubes with no components at x = 3, 6, 9, 12 and 15, 1.5 m up and at z =
        // 7. Room's tubes carry scripts; these do not.
        Make("GameManager", Vector3.zero).AddComponent<GameManager>().tubes =
            Enumerable.Range(1, 5).Select(i => Make("Rohr " + i, new Vector3(3 * i, 1.5f, 7))).ToArray();
    }

    // The persistent container with the scripts that live across scenes
    static void Container()
    {
        GameObject container = Make("PersistentContainer", Vector3.zero);
        container.AddComponent<PersistentContainer>();
        container.AddComponent<StartArguments>();
        container.AddComponent<Settings>();
    }

    // What the scenes with tubes share: five tubes in a row before the player, 6 to 10 m away,
    // the packet prefab, the throw targets, the wall behind the player, the status panel and the
    // player's hand.
    static (GameObject, StatusScript) Room()
    {
        Tubes.Clear();
        // These three materials are made once and shared by all five tubes.
        Material rim = Blank("Rohr"), red = Blank("Rot"), green = Blank("Gruen");
        for (int i = 0; i < 5; i++)
        {
            // Tube i stands at x = 2 + 3 i, so the row runs from x = 2 to x = 14. The middle tube
            // (i = 2) is at x = 8, straight in front of SpawnPoint.
            GameObject tube = Make("Rohr " + (i + 1), new Vector3(2 + 3 * i, 1.5f, 7.25f));
            tube.layer = 12;
            // The opening is a trigger sphere of radius 1 around the tube's centre.
            SphereCollider opening = tube.AddComponent<SphereCollider>();
            opening.radius = 1;
            opening.isTrigger = true;
            TubeScript script = tube.AddComponent<TubeScript>();
            script.TubeLabel = Label(tube, "Label");
            script.RimRenderer = Make("Rand", tube.transform.position, tube).AddComponent<MeshRenderer>();
            // The rim renderer has two material slots, both starting on the rim material. The red
            // and green materials are handed to the script separately.
            script.RimRenderer.sharedMaterials = new[] { rim, rim };
            script.RedMaterial = red;
            script.GreenMaterial = green;
            script.SpotLight = tube.AddComponent<Light>();
            script.CorrectSound = Sound(tube, "Richtig");
            script.WrongSound = Sound(tube, "Falsch");
            // Each tube gets its own two-point spline, which runs from the tube back to
            // SpawnPoint.
            Make("Spline", tube.transform.position, tube).AddComponent<BezierSpline>().points = new[] { tube.transform.position, SpawnPoint };
            Tubes.Add(tube);
        }
        // The throw targets are the transforms of the same five tubes, in the same order.
        Make("Wurfziele", Vector3.zero).AddComponent<PossibleThrowTargets>().possibleTargets = Tubes.Select(t => t.transform).ToArray();

        // The wall's centre is at z = -5, which is 4.75 m behind SpawnPoint. Its trigger box is 30
        // m wide, 10 m high and 1 m deep, and WallScript gets that same collider.
        GameObject wall = Make("Wand", new Vector3(8, 1.5f, -5));
        BoxCollider box = wall.AddComponent<BoxCollider>();
        box.size = new Vector3(30, 10, 1);
        box.isTrigger = true;
        wall.AddComponent<WallScript>().Collider = box;

        // The status panel is centred over the middle tube at x = 8, a quarter metre behind the
        // row of tubes.
        GameObject panel = Make("Status", new Vector3(8, 3, 7.5f));
        StatusScript status = panel.AddComponent<StatusScript>();
        status.RoutingText = Label(panel, "Routing");
        status.ExternalAdressText = Label(panel, "Externe IP");
        status.NatText = Label(panel, "NAT");
        status.MessageText = Label(panel, "Meldung");

        // The hand starts at SpawnPoint, where the packet prefab also sits.
        Hand = Make("Hand", SpawnPoint);
        Hand.AddComponent<XRDirectInteractor>();
        Hand.AddComponent<XRVelocityInteractor>();
        // Every Room call builds a new packet prefab, which the caller hands to its controller
        // together with the panel's script.
        return (Packet(), status);
    }

    static GameObject Packet()
    {
        // The packet prefab's body is kinematic, so the engine never drops it. It has a
        // BoxCollider because the engine sends trigger events only for bodies that also have a
        // collider.
        GameObject packet = Make("Paket", SpawnPoint);
        Engine.MakePrefab(packet);
        packet.AddComponent<Rigidbody>().isKinematic = true;
        packet.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        packet.AddComponent<MeshRenderer>().sharedMaterials = new[] { Blank("Paket") };
        packet.AddComponent<XRVelocityInteractor>();
        BezierWalkerWithSpeed walker = packet.AddComponent<BezierWalkerWithSpeed>();
        walker.enabled = false;
        PackageScript script = packet.AddComponent<PackageScript>();
        // The walker's completion calls DeactivateWalker. As in Pipe, Instantiate points this at
        // each clone's own PackageScript.
        walker.onPathCompleted += script.DeactivateWalker;
        script.PackageLabel = Label(packet, "Label");
        // Both of the packet's sounds are silent clips with no samples.
        script.OutSound = Sound(packet, "Ausgang");
        script.SpawnSound = Sound(packet, "Erscheinen");
        script.respawnAnimationScript = packet.AddComponent<RespawnAnimationScript>();
        script.respawnAnimationScript.Animator = packet.AddComponent<Animator>();
        return packet;
    }

    static GameObject Make(string name, Vector3 position, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        // A null parent makes a root object. The position is set after the parent, so it is a
        // world position whatever the parent is.
        go.transform.parent = parent?.transform;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Makes a text child at its parent's position; the tube, packet and panel labels are built
    /// this way.
    /// </summary>
    static Text Label(GameObject parent, string name) => Make(name, parent.transform.position, parent).AddComponent<Text>();

    /// <summary>
    /// Makes a material that carries only its name.
    /// </summary>
    static Material Blank(string name) => new Material { name = name };

    static AudioSource Sound(GameObject go, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        // The clip has no samples, so this source plays nothing.
        source.clip = new AudioClip(clip, new float[0], 8000);
        return source;
    }
}
