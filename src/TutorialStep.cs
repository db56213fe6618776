using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// One step of the tutorial. The agent walks to the step's position, plays its Sound and shows its
/// Text; the Class says what ends the step.
/// </summary>
public class TutorialStep : MonoBehaviour
{
    public TutorialStepClass Class;
    public string Text = "";
    public AudioClip Sound;
    public float TimeInSeconds;
    // Buttons that end a ButtonPress step
    public InputActionReference[] ListenToAction;
    // Kind of packet a spawn step makes
    public Difficulty SpawnPackageConfiguration;
}

public enum TutorialStepClass
{
    Timed,
    ButtonPress,
    SpawnPackage,
    DeliverPackage,
    SpawnAndDeliverPackage,
    SendMessageToSceneController,
}
