// Stand-in for the Standard Assets joystick input (UnityStandardAssets.CrossPlatformInput): code plays
// the on-screen sticks and buttons.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> _axes = new();
        // Each held button with the frame in which it counts as pressed down.
        private static readonly Dictionary<string, int> _buttons = new();

        public static float GetAxis(string name) => _axes.GetValueOrDefault(name);

        public static bool GetButton(string name) => _buttons.ContainsKey(name);

        public static bool GetButtonDown(string name) => _buttons.GetValueOrDefault(name, -1) == Time.frameCount;

        public static void SetAxis(string name, float value) => _axes[name] = value;

        public static void SetButtonDown(string name) => _buttons[name] = Time.frameCount + 1;

        public static void SetButtonUp(string name) => _buttons.Remove(name);

        internal static void reset()
        {
            _axes.Clear();
            _buttons.Clear();
        }
    }
}
