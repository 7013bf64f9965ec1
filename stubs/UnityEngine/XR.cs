// Stand-in for Unity's XR input (host stand-in, see README.md): the tracked nodes and the
// right-handed device are what the host was told (Host.Track, Host.XRButton).
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }

    public enum XRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand }

    public struct XRNodeState
    {
        internal Vector3 position;
        internal Quaternion rotation;
        public XRNode nodeType { get; set; }
        public bool tracked { get; set; }

        /// <summary>
        /// Here success follows the tracked flag; Unity's TryGetPosition reports whether a position
        /// is available, which can differ from tracked.
        /// </summary>
        public bool TryGetPosition(out Vector3 value) { value = position; return tracked; }
        public bool TryGetRotation(out Quaternion value) { value = rotation; return tracked; }
    }

    public static class InputTracking
    {
        internal static readonly Dictionary<XRNode, XRNodeState> nodes = new Dictionary<XRNode, XRNodeState>();

        public static void GetNodeStates(List<XRNodeState> nodeStates)
        {
            nodeStates.Clear();
            nodeStates.AddRange(nodes.Values);
        }
    }

    public struct InputFeatureUsage<T>
    {
        public InputFeatureUsage(string name) { this.name = name; }
        public string name { get; }
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<bool> triggerButton = new InputFeatureUsage<bool>("TriggerButton");
        public static readonly InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static readonly InputFeatureUsage<bool> primary2DAxisClick = new InputFeatureUsage<bool>("Primary2DAxisClick");
    }

    public enum InputDeviceRole { Unknown, Generic, LeftHanded, RightHanded }

    public struct InputDevice
    {
        internal Dictionary<string, bool> buttons;

        public bool isValid => buttons != null;

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            value = false;
            return isValid && buttons.TryGetValue(usage.name, out value);
        }
    }

    public static class InputDevices
    {
        internal static InputDevice rightHanded;

        public static void GetDevicesWithRole(InputDeviceRole role, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            // Only the right-handed role can give a device here; Unity lists connected devices of
            // whatever role is asked.
            if (role == InputDeviceRole.RightHanded && rightHanded.isValid) inputDevices.Add(rightHanded);
        }
    }
}
