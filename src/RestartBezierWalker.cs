/*
 * Alternates an object between walking a Bezier path and resting in a drop zone. Restarting
 * disables the zone's socket and collider and walks from the spline start, and finishing
 * re-enables both.
 */
using UnityEngine;
using BezierSolution;
using UnityEngine.XR.Interaction.Toolkit;

public class RestartBezierWalker : MonoBehaviour
{
    public GameObject dropZone;
    BezierWalkerWithSpeed bezierWalker;
    
    // Start is called before the first frame update
    void Start()
    {
         bezierWalker = GetComponent<BezierWalkerWithSpeed>();
    }

    public void RestartBezier()
        {
            dropZone.GetComponent<XRSocketInteractor>().enabled = false;
            dropZone.GetComponent<SphereCollider>().enabled = false;
            // NormalizedT 0 restarts the walk from the beginning of the spline.
            bezierWalker.NormalizedT = 0;
            bezierWalker.enabled = true;
        }

    public void PathFinished()
    {
        bezierWalker.enabled = false;
        
        dropZone.GetComponent<XRSocketInteractor>().enabled = true;
        dropZone.GetComponent<SphereCollider>().enabled = true;
    }   

}
