using UnityEngine;


/// <summary>
/// This game object is a container for all scripts that should have a restricted lifetime and are used across scenes. 
/// These scripts should not be attached to any GameObject, but only to the one, this script is also attached to.
/// A restricted lifetime is defined by having all child scripts get removed after changing to a new scene.
/// 
/// This script is a singelton, so no duplicate copies may only exist once each time.
/// If there are more copies in the next scene, the transfered ones replace it, 
/// to facilitate the scene, which is loaded by build index and not by name.
/// </summary>
public class PersistentContainer : MonoBehaviour
{
    public static PersistentContainer Instance;

    /// <summary>
    /// The first enabled container survives scene loads and sets up its persistent children. Any
    /// later one is destroyed, so the carried-over container replaces the next scene's copy.
    /// </summary>
    private void OnEnable() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            PersistantBehaviour[] pb = GetComponentsInChildren<PersistantBehaviour>();
            foreach (var b in pb)
            {
                b.SetUp();
            }
        }
        else {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Frees the slot so that a later container can take over.
    /// </summary>
    private void OnDisable() {
        if (Instance == this) {
            Instance = null;
        }
    }

}
