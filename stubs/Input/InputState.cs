// Stand-in for the Unity engine (not Unity's code): the one input device state read by Input and the Input System.
using System.Collections.Generic;

namespace UnityEngine
{
    /// Keys and mouse buttons (KeyCode.Mouse0..2) share one held set. BeginFrame snapshots it, so a frame
    /// reads one steady state and "down/up this frame" compares with the previous frame's snapshot.
    internal static class InputState
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Now = new HashSet<KeyCode>(), Before = new HashSet<KeyCode>();
        internal static Vector2 Delta, ScrollDelta;

        internal static void BeginFrame()
        {
            Now.Clear();
            Now.UnionWith(Held);
        }

        internal static void EndFrame()
        {
            Before.Clear();
            Before.UnionWith(Now);
            Delta = ScrollDelta = Vector2.zero;
            GUI.EndFrame();
        }

        /// Host.Reset: nothing held, no motion, cursor and pointer back to their defaults.
        internal static void Reset()
        {
            Held.Clear(); Now.Clear(); Before.Clear();
            Delta = ScrollDelta = Vector2.zero;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            HostInput.MousePosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            GUI.EndFrame();
            GUI.BeginFrame();
        }

        internal static bool Down(KeyCode k) => Now.Contains(k) && !Before.Contains(k);
    }
}
