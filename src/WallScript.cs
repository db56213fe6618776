/*
 * Sends any package that enters this trigger back to the respawn point.
 */
using UnityEngine;

public class WallScript : MonoBehaviour
{
    public BoxCollider Collider;
    
    private void OnTriggerEnter(Collider other) {
        PackageScript ps = other.gameObject.GetComponent<PackageScript>();

        if (ps != null)
        {
            ps.Respawn();
        }
    }
}
