/*
 * Grabbing this button switches it to its active material and asks the scene transition to open
 * the run or tutorial scene, chosen by sceneName. Start applies the idle material first.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

public class ChangeSceneButtonScript : MonoBehaviour
{
    public SceneTransitionScript SceneTransition;
    public Material idleMaterial;
    public Material activeMaterial;
    public string sceneName;
    
    private MeshRenderer mr;

    // Start is called before the first frame update
    void Start()
    {
        mr = gameObject.GetComponent<MeshRenderer>();
        mr.material = idleMaterial;
    }

    public void OnGrabStarted()
    {
        mr.material = activeMaterial;
        LoadScene();
    }

    public void OnGrabDone()
    {
    }

    void LoadScene()
    {
        // Only the exact strings Run and Tutorial open a scene; any other sceneName just leaves
        // the active material showing.
        if (sceneName == "Run")
        {
            SceneTransition.OpenRunScene();
        }
        if (sceneName == "Tutorial")
        {
            SceneTransition.OpenTutorialScene();
        }
    }
}
