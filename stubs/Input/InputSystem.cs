// Stand-in for the Unity engine (not Unity's code): Input System actions, bindings, keyboard and mouse over HostInput's device.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public struct InputBinding
    {
        public string name, path;
        public bool isComposite, isPartOfComposite;
    }

    /// Every control samples its actuation as a Vector2 (a button reads (1, 0) when held), now or in the
    /// previous frame, so actions can pick the strongest control and see presses and releases.
    public abstract class InputControl
    {
        internal abstract Vector2 Sample(bool previous);
    }

    public class ButtonControl : InputControl
    {
        readonly KeyCode[] keys;
        internal ButtonControl(params KeyCode[] keys) { this.keys = keys; }

        internal override Vector2 Sample(bool previous)
        {
            foreach (KeyCode k in keys)
                if ((previous ? InputState.Before : InputState.Now).Contains(k)) return new Vector2(1f, 0f);
            return Vector2.zero;
        }

        public bool isPressed => Sample(false).x > 0f;
        public bool wasPressedThisFrame => isPressed && Sample(true).x == 0f;
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(params KeyCode[] keys) : base(keys) { }
    }

    public class Vector2Control : InputControl
    {
        readonly Func<Vector2> read;
        internal Vector2Control(Func<Vector2> read) { this.read = read; }
        internal override Vector2 Sample(bool previous) => previous ? Vector2.zero : read();
        public Vector2 ReadValue() => read();
    }

    /// The "2DVector" composite: up/down/left/right parts, normalized like Unity's default mode.
    sealed class Vector2Composite : InputControl
    {
        internal InputControl up, down, left, right;

        internal override Vector2 Sample(bool previous)
        {
            var v = new Vector2(M(right, previous) - M(left, previous), M(up, previous) - M(down, previous));
            return v.sqrMagnitude > 1f ? v.normalized : v;
        }

        static float M(InputControl c, bool previous) => c == null ? 0f : c.Sample(previous).magnitude;
    }

    public class Keyboard
    {
        /// <summary>
        /// Never null here, while Unity's Keyboard.current is null when no keyboard is connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl digit1Key { get; } = new KeyControl(KeyCode.Alpha1);
        public KeyControl digit2Key { get; } = new KeyControl(KeyCode.Alpha2);
        public KeyControl digit3Key { get; } = new KeyControl(KeyCode.Alpha3);
        public KeyControl digit4Key { get; } = new KeyControl(KeyCode.Alpha4);
        public KeyControl digit5Key { get; } = new KeyControl(KeyCode.Alpha5);
        public KeyControl digit6Key { get; } = new KeyControl(KeyCode.Alpha6);
        public KeyControl digit7Key { get; } = new KeyControl(KeyCode.Alpha7);
        public KeyControl digit8Key { get; } = new KeyControl(KeyCode.Alpha8);
        public KeyControl ctrlKey { get; } = new KeyControl(KeyCode.LeftControl, KeyCode.RightControl);
    }

    public class Mouse
    {
        /// <summary>
        /// Never null here, while Unity's Mouse.current is null when no mouse is connected.
        /// </summary>
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl(KeyCode.Mouse0);
        public ButtonControl rightButton { get; } = new ButtonControl(KeyCode.Mouse1);
        public ButtonControl middleButton { get; } = new ButtonControl(KeyCode.Mouse2);
        public Vector2Control delta { get; } = new Vector2Control(() => InputState.Delta);
        public Vector2Control scroll { get; } = new Vector2Control(() => InputState.ScrollDelta);
        public Vector2Control position { get; } = new Vector2Control(() => HostInput.MousePosition);
    }

    public class InputAction
    {
        readonly List<InputBinding> list = new List<InputBinding>();
        readonly List<InputControl> controls = new List<InputControl>();

        /// <summary>
        /// The type is ignored, so Button, Value and PassThrough actions all read the strongest
        /// control, unlike Unity, where the type changes how conflicts and presses are handled.
        /// </summary>
        public InputAction(InputActionType type) { }

        public bool enabled { get; private set; }
        public IReadOnlyList<InputBinding> bindings => list;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public void AddBinding(string path)
        {
            list.Add(new InputBinding { path = path });
            InputControl c = Resolve(path);
            if (c != null) controls.Add(c);
        }

        /// <summary>
        /// Only 2DVector and Dpad are accepted, and other Unity composites such as 1DAxis throw
        /// NotSupportedException here.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            if (!composite.Equals("2DVector", StringComparison.OrdinalIgnoreCase) && !composite.Equals("Dpad", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Composite " + composite);
            list.Add(new InputBinding { path = composite, isComposite = true });
            var c = new Vector2Composite();
            controls.Add(c);
            return new CompositeSyntax(this, c);
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;
            readonly Vector2Composite composite;
            internal CompositeSyntax(InputAction a, Vector2Composite c) { action = a; composite = c; }

            public CompositeSyntax With(string name, string binding)
            {
                action.list.Add(new InputBinding { name = name, path = binding, isPartOfComposite = true });
                InputControl c = Resolve(binding);
                switch (name.ToLowerInvariant())
                {
                    case "up": composite.up = c; break;
                    case "down": composite.down = c; break;
                    case "left": composite.left = c; break;
                    case "right": composite.right = c; break;
                    default: throw new ArgumentException("2DVector has no part " + name);
                }
                return this;
            }
        }

        /// The strongest bound control, as Unity resolves a conflict; a disabled action reads nothing.
        Vector2 Strongest(bool previous)
        {
            Vector2 best = Vector2.zero;
            if (!enabled) return best;
            foreach (InputControl c in controls)
            {
                Vector2 v = c.Sample(previous);
                if (v.sqrMagnitude > best.sqrMagnitude) best = v;
            }
            return best;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            Vector2 v = Strongest(false);
            if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)v;
            // A float read on a two-dimensional binding gives the vector's length here, where
            // Unity throws for a value type that does not match the control.
            if (typeof(TValue) == typeof(float)) return (TValue)(object)v.magnitude;
            throw new InvalidOperationException("Cannot read value of type " + typeof(TValue).Name);
        }

        // 0.5 is Unity's default press point.
        public bool IsPressed() => Strongest(false).magnitude >= 0.5f;
        public bool WasPressedThisFrame() => IsPressed() && Strongest(true).magnitude < 0.5f;
        public bool WasReleasedThisFrame() => !IsPressed() && Strongest(true).magnitude >= 0.5f;

        /// "<Keyboard>/key" (KeyCode names or Input System key names, any case) and "<Mouse>/control";
        /// other devices (gamepads) match nothing.
        static InputControl Resolve(string path)
        {
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            string device = path.Substring(0, slash).Trim('<', '>').ToLowerInvariant();
            string c = path.Substring(slash + 1).ToLowerInvariant();
            Mouse m = Mouse.current;
            if (device == "mouse")
                switch (c)
                {
                    case "leftbutton": return m.leftButton;
                    case "rightbutton": return m.rightButton;
                    case "middlebutton": return m.middleButton;
                    case "delta": return m.delta;
                    case "scroll": return m.scroll;
                    case "position": return m.position;
                }
            KeyCode[] keys = device == "keyboard" ? Keys(c) : null;
            return keys == null ? null : new KeyControl(keys);
        }

        static KeyCode[] Keys(string n)
        {
            if (n.StartsWith("digit")) n = n.Substring(5);
            if (n.Length == 1 && char.IsDigit(n[0])) return new[] { KeyCode.Alpha0 + (n[0] - '0') };
            switch (n)
            {
                case "enter": return new[] { KeyCode.Return };
                case "leftctrl": return new[] { KeyCode.LeftControl };
                case "rightctrl": return new[] { KeyCode.RightControl };
                case "ctrl": return new[] { KeyCode.LeftControl, KeyCode.RightControl };
                case "shift": return new[] { KeyCode.LeftShift, KeyCode.RightShift };
                case "alt": return new[] { KeyCode.LeftAlt, KeyCode.RightAlt };
            }
            if (n.Length == 0 || char.IsDigit(n[0]) || !Enum.TryParse(n, true, out KeyCode k)) return null;
            return new[] { k };
        }
    }
}
