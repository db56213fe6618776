/*
 * Presents one Tube in the scene: it shows the tube's IP address and passes any package entering
 * its trigger to that Tube. When the Tube reports a correct or wrong package, it flashes the rim
 * green or red and plays a sound. MuteCollider disables the trigger for a while, and Update turns
 * it back on once the timer runs out. SetTube must be called before packages arrive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TubeScript : MonoBehaviour
{
    #region UI-Controlls
    public UnityEngine.UI.Text TubeLabel;
    public Light SpotLight;

    public AudioSource CorrectSound;
    public AudioSource WrongSound;

    private Tube tube;
    /// <summary>
    /// Seconds left before Update re-enables the trigger collider.
    /// </summary>
    float colliderTimer = 0;

    public MeshRenderer RimRenderer;
    Material[] redMaterialSet = new Material[2];
    Material[] greenMaterialSet = new Material[2];
    public Material RedMaterial;
    public Material GreenMaterial;
    Material[] defaultMaterialSet;

    private void Awake() {
        // Both flash sets keep the rim's first material and replace only the second slot.
        redMaterialSet[0] = RimRenderer.materials[0];  
        redMaterialSet[1] = RedMaterial;

        greenMaterialSet[0] = RimRenderer.materials[0];
        greenMaterialSet[1] = GreenMaterial;

        // Keeps the original materials so each flash can restore them.
        defaultMaterialSet = RimRenderer.materials;
    }

    void Update()
    {
        if (colliderTimer > 0) {
            colliderTimer -= Time.deltaTime;
        }
        else
        {
            GetComponent<SphereCollider>().enabled = true;
        }
    }

    public void SetTube(Tube t) {
        // Unsubscribing from the previous tube keeps an old tube from still driving this display
        // after rebinding.
        if (tube != null) {
            tube.CorrectPackageRecieved -= CorrectPackageRecieved;
            tube.WrongPackageRecieved -= WrongPackageRecieved;
        }

        tube = t;

        // Without a label, the tube is stored but its events are not subscribed, so no flashes or
        // sounds occur.
        if (TubeLabel != null && t != null)
        {
            tube.CorrectPackageRecieved += CorrectPackageRecieved;
            tube.WrongPackageRecieved += WrongPackageRecieved;
            var s = IpUtils.ConvertUIntToString(t.IpAdress);

            TubeLabel.text = s;
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject != null)
        {
            PackageScript packageScript = other.gameObject.GetComponent<PackageScript>();
            // Any entering object is destroyed, package or not; only one carrying a Package is
            // passed to the tube.
            Destroy(other.gameObject);

            if (packageScript != null)
            {
                Package p = packageScript.GetDataPackage();
                if (p != null)
                {
                    tube.HandlePackage(p);
                }
                
            }
        }
    }

    private void WrongPackageRecieved(object sender, RunEventArgs e)
    {
        StartCoroutine(ToggleLightRoutine(1f, false));
        if (WrongSound != null)
        {
            WrongSound.Play();
        }
    }

    private void CorrectPackageRecieved(object sender, RunEventArgs e)
    {
        StartCoroutine(ToggleLightRoutine(1f, true));
        if (CorrectSound != null)
        {
            CorrectSound.Play();
        }
    }

    IEnumerator ToggleLightRoutine(float time, bool isGreenLight)
    {

        
        // Overlapping flashes each restore the default after their own second, so the first flash
        // to end resets the rim.
        RimRenderer.materials = isGreenLight ? greenMaterialSet : redMaterialSet;
        yield return new WaitForSeconds(time);
        RimRenderer.materials = defaultMaterialSet;
    }

    public Tube GetTube()
    {
        return tube;
    }

    public void MuteCollider(float seconds)
    {
        GetComponent<SphereCollider>().enabled = false;
        colliderTimer = seconds;
    }

    public void SetSpotlight(bool on)
    {
        if (on)
        {
            SpotLight.intensity = 200;
        }
        else
        {
            SpotLight.intensity = 0;
        }
    }

#endregion
}
