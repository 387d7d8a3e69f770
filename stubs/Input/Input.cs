// Stand-in for the Unity engine (not Unity's code): the old Input class, KeyCode, Cursor and Screen.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum CursorLockMode { None, Locked, Confined }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Input
    {
        /// Raw keyboard axes (no smoothing); mouse axes are this frame's delta times Unity's 0.1 sensitivity.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Key(KeyCode.D, KeyCode.RightArrow) - Key(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Key(KeyCode.W, KeyCode.UpArrow) - Key(KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return InputState.Delta.x * 0.1f;
                case "Mouse Y": return InputState.Delta.y * 0.1f;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float Key(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        public static bool GetKey(KeyCode key) => InputState.Now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => InputState.Down(key);

        /// <summary>
        /// Only Jump is mapped, so default Unity buttons such as Fire1 or Submit throw here.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            if (buttonName == "Jump") return GetKeyDown(KeyCode.Space);
            throw new ArgumentException("Input Button " + buttonName + " is not setup.");
        }

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    }

    public static class Cursor
    {
        static CursorLockMode lockMode;
        public static bool visible { get; set; } = true;

        /// Locking puts the pointer at the screen centre, as Unity does.
        public static CursorLockMode lockState
        {
            get => lockMode;
            set
            {
                lockMode = value;
                if (value == CursorLockMode.Locked) HostInput.MousePosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            }
        }

        /// <summary>
        /// Does nothing, unlike Unity, which changes the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, where Unity reports the real window size.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }
}
