// Stand-in for InControl's OneAxisInputControl, TwoAxisInputControl and InputControl: a value kept per frame with its previous one.
using UnityEngine;

namespace InControl
{
    public class OneAxisInputControl
    {
        private float value;
        private float lastValue;

        // Brings the value up to the current frame (the owner device or action set updates once a frame).
        protected virtual void Refresh() { }

        internal void Commit(float newValue)
        {
            lastValue = value;
            value = newValue;
        }

        internal float CommittedValue { get { return value; } }

        public float Value { get { Refresh(); return value; } }
        public float LastValue { get { Refresh(); return lastValue; } }
        public bool IsPressed { get { Refresh(); return value != 0f; } }
        public bool WasPressed { get { Refresh(); return value != 0f && lastValue == 0f; } }
        public bool WasReleased { get { Refresh(); return value == 0f && lastValue != 0f; } }
        public bool HasChanged { get { Refresh(); return value != lastValue; } }

        public static implicit operator bool(OneAxisInputControl control)
        {
            return control != null && control.IsPressed;
        }

        public static implicit operator float(OneAxisInputControl control)
        {
            return control == null ? 0f : control.Value;
        }
    }

    public class TwoAxisInputControl
    {
        private Vector2 value;
        private Vector2 lastValue;

        protected virtual void Refresh() { }

        internal void Commit(float x, float y)
        {
            lastValue = value;
            value = new Vector2(x, y);
        }

        public float X { get { Refresh(); return value.x; } }
        public float Y { get { Refresh(); return value.y; } }
        public Vector2 Value { get { Refresh(); return value; } }
        public Vector2 LastValue { get { Refresh(); return lastValue; } }
        public bool IsPressed { get { Refresh(); return value != Vector2.zero; } }
        public bool WasPressed { get { Refresh(); return value != Vector2.zero && lastValue == Vector2.zero; } }
        public bool WasReleased { get { Refresh(); return value == Vector2.zero && lastValue != Vector2.zero; } }
        public bool HasChanged { get { Refresh(); return value != lastValue; } }

        public static implicit operator bool(TwoAxisInputControl control)
        {
            return control != null && control.IsPressed;
        }

        public static implicit operator Vector2(TwoAxisInputControl control)
        {
            return control == null ? Vector2.zero : control.Value;
        }
    }

    public class InputControl : OneAxisInputControl
    {
        public InputDevice Device { get; private set; }
        public InputControlType Target { get; private set; }

        internal InputControl(InputDevice device, InputControlType target)
        {
            Device = device;
            Target = target;
        }

        protected override void Refresh()
        {
            Device.Refresh();
        }
    }

    public class StickInputControl : TwoAxisInputControl
    {
        private InputDevice device;

        internal StickInputControl(InputDevice device)
        {
            this.device = device;
        }

        protected override void Refresh()
        {
            device.Refresh();
        }
    }
}
