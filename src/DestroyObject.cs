/*
 * Destroys the game object of whichever interactable is passed in.
 */
using UnityEngine;

public class DestroyObject : MonoBehaviour
{
    public void DestroyObj(UnityEngine.XR.Interaction.Toolkit.XRBaseInteractable interactable)
    {
        Destroy(interactable.gameObject);
    }
}
