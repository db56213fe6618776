/*
 * Runs an XR trial in which each fresh press of the primary button on either controller spawns a
 * package on one of three pipes, cycling long, middle, short, for thirty presses. Start shows only
 * the long pipe and takes the first right and left controllers found. Update turns button states
 * into single press events and calls ButtonPressed. ButtonPressed switches the visible pipe, turns
 * off that pipe's drop zone socket and collider, spawns the matching prefab on its spline with the
 * drop zone handed over, then counts the throw.
 */
using System.Collections.Generic;
using UnityEngine;
using BezierSolution;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

public class StudieController : MonoBehaviour
{
    public TextMesh statusText;
    public GameObject prefabPacketLong;
    public GameObject prefabPacketMiddle;
    public GameObject prefabPacketShort;
    
    public GameObject pipeLong;
    public GameObject dropZoneLong;
    public BezierSpline bezierPointsLong;

    public GameObject pipeMiddle;
    public GameObject dropZoneMiddle;
    public BezierSpline bezierPointsMiddle;
    
    public GameObject pipeShort;
    public GameObject dropZoneShort;
    public BezierSpline bezierPointsShort;
    
    private InputDevice rightController;
    private InputDevice leftController;
    /// <summary>
    /// Number of packages spawned so far; modulo 3 it picks the pipe, e.g. 0 long, 1 middle, 2
    /// short, 3 long again. It stops growing at 30.
    /// </summary>
    private int throwNumber;
    
    /// <summary>
    /// Each hand's button state from the last frame, so a held button spawns only one package.
    /// </summary>
    private bool rightPressedInLastFrame;
    private bool leftPressedInLastFrame;

    // Start is called before the first frame update
    void Start()
    {
        statusText.text = "Ready";
        // Only the long pipe stays visible at start, which matches throwNumber 0 choosing the long
        // pipe first.
        pipeMiddle.SetActive(false); 
        pipeShort.SetActive(false);

        List<UnityEngine.XR.InputDevice> rightDevices = new List<UnityEngine.XR.InputDevice>();
        List<UnityEngine.XR.InputDevice> leftDevices = new List<UnityEngine.XR.InputDevice>();
        UnityEngine.XR.InputDeviceCharacteristics rightControllerCharacteristics = UnityEngine.XR.InputDeviceCharacteristics.Right | UnityEngine.XR.InputDeviceCharacteristics.Controller;
        UnityEngine.XR.InputDeviceCharacteristics leftControllerCharacteristics = UnityEngine.XR.InputDeviceCharacteristics.Left | UnityEngine.XR.InputDeviceCharacteristics.Controller;
        UnityEngine.XR.InputDevices.GetDevicesWithCharacteristics(rightControllerCharacteristics, rightDevices);
        UnityEngine.XR.InputDevices.GetDevicesWithCharacteristics(leftControllerCharacteristics, leftDevices);
        // If no device matches, the field keeps its default value.
        if (rightDevices.Count > 0)
            rightController = rightDevices[0];
        if (leftDevices.Count > 0)
            leftController  = leftDevices[0];
    
        
    }

    // Update is called once per frame
    void Update()
    {
        bool isRightPressed = false;
        rightController.TryGetFeatureValue(CommonUsages.primaryButton, out isRightPressed);
        // Fires only on the frame the button goes from up to down; while it stays held, neither
        // branch runs and the flag stays true.
        if (isRightPressed && !rightPressedInLastFrame)
        {
            ButtonPressed();
            rightPressedInLastFrame = true;
        }
        else if(!isRightPressed)
        {
            rightPressedInLastFrame = false;
        }

        bool isLeftPressed = false;
        // The left hand is checked on its own, so pressing both buttons in the same frame spawns
        // two packages in a row.
        leftController.TryGetFeatureValue(CommonUsages.primaryButton, out isLeftPressed);
        if (isLeftPressed && !leftPressedInLastFrame)
        {
            ButtonPressed();
            leftPressedInLastFrame = true;
        }
        else if(!isLeftPressed)
        {
            leftPressedInLastFrame = false;
        }
    }

    private void ButtonPressed()
    {
        // Presses with throwNumber 0 to 29 spawn a package; from the 31st press on, only the
        // finished text is shown.
        if (throwNumber < 30)
        {
            //First Pipe (Package and Pipe Long)
            if (throwNumber % 3 == 0)
            {
                // Each branch hides just the pipe used by the previous throw, so exactly one of
                // the three pipes is visible after every spawn.
                pipeShort.SetActive(false);
                pipeLong.SetActive(true);
                dropZoneLong.GetComponent<XRSocketInteractor>().enabled = false;
                dropZoneLong.GetComponent<SphereCollider>().enabled = false;
                
                var package = Instantiate(prefabPacketLong);
                var bezierWalker = package.GetComponent<BezierWalkerWithSpeed>();
                bezierWalker.spline = bezierPointsLong;

                // The package's restart script gets the drop zone of the same pipe and is switched
                // on before the walker starts moving.
                var repeatScript = package.GetComponent<RestartBezierWalker>();
                repeatScript.dropZone = dropZoneLong;
                repeatScript.enabled = true;

                
                bezierWalker.enabled = true;
            }
            
            //Second Pipe (Package and Pipe middle)
            if (throwNumber % 3 == 1)
            {
                pipeLong.SetActive(false);
                pipeMiddle.SetActive(true);
                dropZoneMiddle.GetComponent<XRSocketInteractor>().enabled = false;
                dropZoneMiddle.GetComponent<SphereCollider>().enabled = false;
                
                var package = Instantiate(prefabPacketMiddle);
                var bezierWalker = package.GetComponent<BezierWalkerWithSpeed>();
                bezierWalker.spline = bezierPointsMiddle;

                var repeatScript = package.GetComponent<RestartBezierWalker>();
                repeatScript.dropZone = dropZoneMiddle;
                repeatScript.enabled = true;

               
                bezierWalker.enabled = true;
            }
            
            //Third Pipe (Package and Pipe short)
            if (throwNumber % 3 == 2)
            {
                pipeMiddle.SetActive(false);
                pipeShort.SetActive(true);
                dropZoneShort.GetComponent<XRSocketInteractor>().enabled = false;
                dropZoneShort.GetComponent<SphereCollider>().enabled = false;
                
                var package = Instantiate(prefabPacketShort);
                var bezierWalker = package.GetComponent<BezierWalkerWithSpeed>();
                bezierWalker.spline = bezierPointsShort;
                
                var repeatScript = package.GetComponent<RestartBezierWalker>();
                repeatScript.dropZone = dropZoneShort;
                repeatScript.enabled = true;

                
                bezierWalker.enabled = true;
            }

            // Counted after spawning, so the text shows packages spawned so far, e.g. "1" after
            // the first press.
            throwNumber++;
            statusText.text = throwNumber.ToString();
        }
        else
        {
            statusText.text = "Finished";
        }
    }
}
