/*
 * Drives one throwable package in VR. Grabbing it starts velocity sampling on the grabbing
 * controller's XRVelocityInteractor. Releasing it calls AttemptDirectThrowToPipe, which either
 * leaves a weak throw to physics or flies the package kinematically in FixedUpdate, aimed at the
 * nearest registered throw target. A package can also ride a tube's Bezier spline outward or be
 * reset to a fixed respawn point. Grip, throw and respawn each raise an event carrying the data
 * Package.
 */
using System;
using UnityEngine;

using BezierSolution;
using UnityEngine.XR.Interaction.Toolkit;

public class PackageScript : MonoBehaviour
{
    #region Event Definitions
    public event EventHandler<RunEventArgs> PackageGripped;
    public event EventHandler<RunEventArgs> PackageThrown;
    public event EventHandler<RunEventArgs> PackageRespawn;
    #endregion

    #region Controlls
    public UnityEngine.UI.Text PackageLabel;
    public AudioSource OutSound;
    public AudioSource SpawnSound;
    /// <summary>
    /// Flight speed ranges from meanThrowSpeed minus to plus ThrowSpeedChangeWithForce, so from 10
    /// to 18.
    /// </summary>
    private const float meanThrowSpeed = 14;
    private const float ThrowSpeedChangeWithForce = 4;
    private const float rotationDamping = 0.95f;
    private Rigidbody rb;
    private XRVelocityInteractor vi;
    private XRVelocityInteractor ownVi;
    /// <summary>
    /// Awake scales this by meanThrowSpeed, so the kinematic flight uses a gravity of (0, -10.5,
    /// 0).
    /// </summary>
    Vector3 gravity = new Vector3(0, -0.75f, 0);
    private bool kinematicPrecisionThrow = false;
    public RespawnAnimationScript respawnAnimationScript;

    private Package dataPackage;
    Vector3 tempThrowVector;
    Vector3 throwRotation;
    float tempThrowSpeed;

    private void Awake() {
        rb = GetComponent<Rigidbody>();
        // The package's own velocity interactor is read during flight to turn the package toward
        // its direction of travel.
        ownVi = GetComponent<XRVelocityInteractor>();
        gravity *= meanThrowSpeed;
    }

    private void Start()
    {
        SetRandomColor();
    }

    private void SetRandomColor() {
        Renderer renderer = GetComponent<Renderer> ();
        
        
        Material[] array = renderer.materials;
        // Each colour channel is scaled by 0.8, so it lies between 0 and 0.8; the edited array is
        // then assigned back to the renderer.
        array[0].color = new Color(UnityEngine.Random.Range(0.0f, 1.0f) * 0.8f, UnityEngine.Random.Range(0.0f, 1.0f) * 0.8f, UnityEngine.Random.Range(0.0f, 1.0f) * 0.8f);

        renderer.materials = array;
     }

    void FixedUpdate()
    {
        if (kinematicPrecisionThrow)
        {        
            // Steps the flight with explicit Euler integration: move by the current velocity, then
            // add this step's gravity, giving a parabolic path.
            transform.position += tempThrowVector * Time.fixedDeltaTime;
            tempThrowVector += gravity * Time.fixedDeltaTime;
            transform.eulerAngles += throwRotation * Time.fixedDeltaTime;
            
            // Spin decays by 5% each physics step; after 20 steps about 36% remains.
            throwRotation *= rotationDamping;
            // Turns toward the package's measured velocity at up to 120 × tempThrowSpeed degrees
            // per second, which is 1680 at speed 14.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(ownVi.velocity, Vector3.forward), 120 * tempThrowSpeed * Time.fixedDeltaTime);
        }   
    }

    public void SetDataPackage(Package p) {
        dataPackage = p;
        
        // The label is left unchanged when there is no label or no package.
        if (PackageLabel != null && p != null) {
            String s = "Quelle: " + IpUtils.ConvertAdressToString(p.Source) + "\n" + "Ziel: " + IpUtils.ConvertAdressToString(p.Destination);
            PackageLabel.text = s;
        }
    }

    public Package GetDataPackage() {
        return this.dataPackage;
    }
    
    
    

    public void StartFromTube(GameObject uiTube) {
        rb.isKinematic = true;
        kinematicPrecisionThrow = false;
        
        BezierWalkerWithSpeed walker = GetComponent<BezierWalkerWithSpeed>();
        // Walks the tube's child named Spline at half the run's speed parameter. The Rigidbody
        // stays kinematic so physics does not fight the walker.
        walker.speed = Run.CurrentRun.SpeedParameter * 0.5f;
        walker.spline = uiTube.transform.Find("Spline").GetComponent<BezierSpline>();
        walker.enabled = true;
        
        OutSound.Play();

    }

    public void DeactivateWalker() {
        // Ends a spline walk by handing control back to gravity-driven physics and placing the
        // package, with no velocity, at the respawn point.
        rb.isKinematic = false;
        rb.useGravity = true;
        kinematicPrecisionThrow = false;

        BezierWalkerWithSpeed walker = GetComponent<BezierWalkerWithSpeed>();
        walker.enabled = false;

        if (rb != null) {
            rb.velocity = Vector3.zero;
            rb.position = new Vector3(8, 1.75f, -0.25f);
        }
    }

    public void Respawn() {
        rb.isKinematic = true;
        kinematicPrecisionThrow = false;
        SpawnSound.Play();

        // PackageRespawn is raised before the package is stopped and moved to the fixed respawn
        // point.
        PackageRespawn?.Invoke(this, new RunEventArgs("Package Respawn", dataPackage, null, null));

        if (rb != null) {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.position = new Vector3(8, 1.75f, -0.25f);
        }

        respawnAnimationScript.PlayAnimation();
        
    }

   #endregion
   #region Events
    public void onGripStarted(SelectEnterEventArgs selectEnterEventArgs)
    {
        // The velocity interactor comes from the grabbing controller. Reset drops earlier samples,
        // so the throw reflects only this hold.
        vi = selectEnterEventArgs.interactorObject.transform.GetComponent<XRVelocityInteractor>();
        if (vi == null) {
            Debug.LogError("No XRVelocityInteractor found on Controller objects. Please add one.");
        }
        vi.enabled = true;
        vi.Reset();

        // While the package is held it stays kinematic, and any running flight stops.
        rb.isKinematic = true;
        kinematicPrecisionThrow = false;

        this.PackageGripped?.Invoke(this, new RunEventArgs("Package Gripped", dataPackage, null, null));
    }

    public void onReleaseGrip() {
        //discard XRInteractor
        vi.enabled = false;

        //Run the attempted throw animation
        AttemptDirectThrowToPipe();
    }
   #endregion

   #region ThrowingMechanics
    private void AttemptDirectThrowToPipe() {
        // The hand's averaged Euler-angle rate becomes the flying package's initial spin.
        throwRotation = vi.rotation;
        rb.isKinematic = true;
        kinematicPrecisionThrow = true;

        // Maps hand speed 1 to 3 onto flight speed 10 to 18. At 2 the clamp gives 0.5 and the
        // factor 0, so the speed is 14; below 1 it is 10, and above 3 it is 18.
        tempThrowSpeed = meanThrowSpeed + (Mathf.Clamp01((vi.velocity.magnitude - 1) / 2) * 2 - 1) * ThrowSpeedChangeWithForce;

        // A hit on layer 12 (mask 1 << 12) along the hand's velocity triggers aiming; the hit
        // point only selects the nearest target.
        if (Physics.Raycast(transform.position, vi.velocity, out RaycastHit hit, Mathf.Infinity, 1 << 12)) {
            
            // A throw slower than 0.1 counts as a drop and is left to physics.
            if (vi.velocity.magnitude < 0.1f) {
                rb.isKinematic = false;
                kinematicPrecisionThrow = false;
                return;
            }

            float nearestDistance = float.PositiveInfinity;
            int index = -1;

            // Picks the registered target closest to the hit point; index stays -1 only if the
            // list is empty.
            for (int i = 0; i < PossibleThrowTargets.targets.list.Count; i++) {
               float distance = Vector3.Distance(PossibleThrowTargets.targets.list[i].position, hit.point);
               if (distance < nearestDistance) {
                  nearestDistance = distance;
                  index = i;
               }
            }

            if (index == -1) {
                Debug.Log("Invalid throwing result. Something went wrong.");
            }
            else {
                // Aims 0.18 × (14 / speed)³ × gravity above the target to offset the drop, then
                // scales the direction to the flight speed. At speed 14 that is about 1.9 units
                // up.
                tempThrowVector = (PossibleThrowTargets.targets.list[index].position - 0.3f * 0.6f * Mathf.Pow(meanThrowSpeed / tempThrowSpeed, 3) * gravity - transform.position).normalized * tempThrowSpeed;
            }

        }
        else {
            // Without a hit, throws of at least 1.2 fly straight along the hand's direction;
            // slower ones fall under physics.
            if (vi.velocity.magnitude < 1.2f) {
                rb.isKinematic = false;
                kinematicPrecisionThrow = false;
                return;
            }

            tempThrowVector = vi.velocity.normalized * tempThrowSpeed;
        }

        // Drops return early, before this event is raised.
        this.PackageThrown?.Invoke(this, new RunEventArgs("Package Thrown", dataPackage, null, null));
    }

   #endregion
    
}
