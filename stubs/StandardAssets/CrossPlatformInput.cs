// Stand-in for Unity Standard Assets' CrossPlatformInputManager: named virtual axes and buttons.
// On-screen controls (the game's Joystick) register axes and update them; the host can set axes
// and press buttons (SetAxis, SetButtonDown); the game reads them.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        private static readonly Dictionary<string, int> pressedFrame = new Dictionary<string, int>();

        public class VirtualAxis
        {
            public string name { get; private set; }
            public float GetValue { get; private set; }
            public VirtualAxis(string name) { this.name = name; }
            public void Update(float value) => GetValue = value;
            public void Remove() => UnRegisterVirtualAxis(name);
        }

        public static void RegisterVirtualAxis(VirtualAxis axis) => axes[axis.name] = axis;
        public static void UnRegisterVirtualAxis(string name) => axes.Remove(name);

        public static float GetAxis(string name) => axes.TryGetValue(name, out var a) ? a.GetValue : 0;
        /// <summary>Sets the axis value (registering the axis if no control has).</summary>
        public static void SetAxis(string name, float value)
        {
            if (!axes.TryGetValue(name, out var a)) RegisterVirtualAxis(a = new VirtualAxis(name));
            a.Update(value);
        }

        /// <summary>A press counts as "down" during the frame after it was made (the next Update).</summary>
        public static void SetButtonDown(string name) => pressedFrame[name] = Time.frameCount;
        public static bool GetButtonDown(string name) => pressedFrame.TryGetValue(name, out var f) && f == Time.frameCount - 1;
    }
}
