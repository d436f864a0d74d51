// Stand-in for InControl's OneAxisInputControl, TwoAxisInputControl and InputControl: a value kept per frame with its previous one.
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
        public bool IsPressed { get { Refresh(); return value != 0f; } }
        public bool WasPressed { get { Refresh(); return value != 0f && lastValue == 0f; } }
        public bool WasReleased { get { Refresh(); return value == 0f && lastValue != 0f; } }

        public static implicit operator bool(OneAxisInputControl control)
        {
            return control != null && control.IsPressed;
        }
    }

    public class TwoAxisInputControl
    {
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
}
