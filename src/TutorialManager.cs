using UnityEngine;

/// <summary>
/// Holds the tutorial's steps in the order RunTutorialController plays them.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public TutorialStep[] steps;
}
