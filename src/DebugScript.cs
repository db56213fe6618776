/*
 * Logs select and activate events, along with whether the attached Rigidbody currently uses
 * gravity.
 */
using UnityEngine;

public class DebugScript : MonoBehaviour
{
    public void SelectEnter()
    {
        Debug.Log("SelectEnter registered");
        Debug.Log(GetComponent<Rigidbody>().useGravity);
    }

    public void ActivateOn()
    {
        Debug.Log("On Activate registered");
        Debug.Log(GetComponent<Rigidbody>().useGravity);
    }
}
