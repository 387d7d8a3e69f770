// Stand-in for the Unity engine (not Unity's code): the host's side of the input device (keys, mouse).
namespace UnityEngine
{
    /// The host sets the device between frames; the next frame reads it.
    public static class HostInput
    {
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) InputState.Held.Add(key);
            else InputState.Held.Remove(key);
        }

        /// 0 left, 1 right, 2 middle.
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        /// This frame's motion (cleared at the end of the frame); a free cursor moves with it.
        public static void MoveMouse(Vector2 delta)
        {
            InputState.Delta += delta;
            if (Cursor.lockState != CursorLockMode.Locked) MousePosition += delta;
        }

        public static void Scroll(Vector2 delta) => InputState.ScrollDelta += delta;

        public static Vector2 MousePosition { get; set; } = new Vector2(960f, 540f);
    }
}
