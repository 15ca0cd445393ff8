// Stand-in for CN Controls (CnControls.CnInputManager): the on-screen stick's axes and the fire
// button, which the host sets from the player's input. An axis the stick leaves at rest reads the
// keyboard, as CN Controls falls back to the engine's input axes (Horizontal: A and D).
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttons = new HashSet<string>();

        /// <summary>Not a CN Controls member: the host moves the stick or holds a button.</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetButton(string buttonName, bool down) { if (down) buttons.Add(buttonName); else buttons.Remove(buttonName); }

        public static float GetAxis(string axisName)
        {
            float v;
            if (axes.TryGetValue(axisName, out v) && v != 0f) return v;
            if (axisName != "Horizontal") return 0f;
            return (UnityEngine.Input.GetKey(UnityEngine.KeyCode.D) ? 1f : 0f) - (UnityEngine.Input.GetKey(UnityEngine.KeyCode.A) ? 1f : 0f);
        }
        public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
        public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
    }
}
