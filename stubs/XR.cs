// Stand-in for the engine's XR packages (UnityEngine.XR, UnityEngine.InputSystem and the XR
// Interaction Toolkit): controllers and input actions hold states that the host sets; grabbing
// and sockets are the host's part.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.XR
{
    [System.Flags]
    public enum InputDeviceCharacteristics
    {
        None = 0,
        Left = 1,
        Right = 2,
        Controller = 4,
    }

    public struct InputFeatureUsage<T>
    {
        public string name;

        public InputFeatureUsage(string name)
        {
            this.name = name;
        }
    }

    public static class CommonUsages
    {
        public static InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
    }

    public struct InputDevice
    {
        public InputDeviceCharacteristics characteristics;
        private Dictionary<string, bool> buttons;

        public InputDevice(InputDeviceCharacteristics characteristics)
        {
            this.characteristics = characteristics;
            buttons = new Dictionary<string, bool>();
        }

        // False on a device that is not there.
        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            value = false;
            return buttons != null && buttons.TryGetValue(usage.name, out value);
        }

        // Set by the host.
        public void SetFeatureValue(InputFeatureUsage<bool> usage, bool value) => buttons[usage.name] = value;
    }

    public static class InputDevices
    {
        // The devices the host has connected.
        public static List<InputDevice> connected = new List<InputDevice>();

        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            inputDevices.AddRange(connected.Where(d => (d.characteristics & desiredCharacteristics) == desiredCharacteristics));
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public string name;
        private bool enabled;
        private bool down;
        private float pressedAt = -1;

        // Set by the host; a press is seen in the frame it begins.
        public bool pressed
        {
            get => down;
            set
            {
                if (value && !down)
                {
                    pressedAt = Time.time;
                }
                down = value;
            }
        }

        public InputAction(string name)
        {
            this.name = name;
        }

        public void Enable() => enabled = true;

        public bool WasPressedThisFrame() => enabled && pressed && pressedAt == Time.time;
    }

    public class InputActionReference : Object
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action, name = action.name };
    }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRSelectInteractor
    {
        Transform transform { get; }
    }

    // A hand that grabs.
    public class XRDirectInteractor : MonoBehaviour, IXRSelectInteractor
    {
    }

    public class XRSocketInteractor : MonoBehaviour
    {
    }

    public class XRBaseInteractable : MonoBehaviour
    {
    }

    public class SelectEnterEventArgs
    {
        public IXRSelectInteractor interactorObject { get; set; }
    }
}
