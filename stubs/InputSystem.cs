// Stand-in for Unity's Input System package: Unity cannot be had here. The host sets a control's value
// by its path ("<Keyboard>/space" to 1 or 0, "<Mouse>/delta" to a Vector2) before a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public static class InputSystem
    {
        private class Control
        {
            public Vector2 value;
            public bool held, pressedThisFrame;
        }

        private static readonly Dictionary<string, Control> controls = new Dictionary<string, Control>();

        public static void SetControl(string path, float value) => SetControl(path, new Vector2(value, 0));

        public static void SetControl(string path, Vector2 value) => Get(path).value = value;

        internal static Vector2 Value(string path) => Get(path).value;

        internal static bool PressedThisFrame(string path) => Get(path).pressedThisFrame;

        // Once a frame, before the scripts run: a button pressed since the last frame counts as pressed for this frame.
        internal static void Update()
        {
            foreach (Control control in controls.Values)
            {
                bool held = control.value.magnitude >= 0.5f;
                control.pressedThisFrame = held && !control.held;
                control.held = held;
            }
        }

        internal static void Reset() => controls.Clear();

        private static Control Get(string path)
        {
            if (!controls.TryGetValue(path, out Control control)) controls[path] = control = new Control();
            return control;
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name) { }

        /// <summary>
        /// The action's name and type are dropped in this stub; the Input System keeps both on the
        /// action.
        /// </summary>
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(binding);
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(action => action.Enable());

        public void Disable() => actions.ForEach(action => action.Disable());
    }

    public class InputAction
    {
        private readonly List<string> bindings = new List<string>();
        private readonly Dictionary<string, string> compositeParts = new Dictionary<string, string>();
        private bool enabled;

        internal InputAction(string binding)
        {
            if (binding != null) bindings.Add(binding);
        }

        // True in the frame a bound button goes down.
        public bool triggered => enabled && bindings.Any(InputSystem.PressedThisFrame);

        public void Enable() => enabled = true;

        public void Disable() => enabled = false;

        // A 2DVector composite of Up, Down, Left and Right parts.
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(compositeParts);

        public TValue ReadValue<TValue>() where TValue : struct
        {
            Vector2 value = !enabled ? default : compositeParts.Count > 0 ? Composite() : bindings.Select(InputSystem.Value).FirstOrDefault(v => v.magnitude > 0);
            // Reading a float from a Vector2 value gives its x part here, where the Input System
            // throws on the type mismatch.
            if (typeof(TValue) == typeof(float)) return (TValue)(object)value.x;
            return (TValue)(object)value;
        }

        // Opposite parts cancel; a diagonal is normalized.
        private Vector2 Composite()
        {
            float Part(string part) => compositeParts.TryGetValue(part, out string path) ? InputSystem.Value(path).x : 0f;
            var value = new Vector2(Part("Right") - Part("Left"), Part("Up") - Part("Down"));
            float length = value.magnitude;
            return length > 1f ? new Vector2(value.x / length, value.y / length) : value;
        }
    }

    public class CompositeSyntax
    {
        private readonly Dictionary<string, string> parts;

        internal CompositeSyntax(Dictionary<string, string> parts) { this.parts = parts; }

        public CompositeSyntax With(string name, string binding)
        {
            parts[name] = binding;
            return this;
        }
    }
}
