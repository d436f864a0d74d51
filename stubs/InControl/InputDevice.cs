// Stand-in for InControl's InputDevice: a controller whose control values a test or the host sets (no real hardware).
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        private Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
        private Dictionary<InputControlType, float> rawValues = new Dictionary<InputControlType, float>();
        private int lastFrame = -1;

        public InputDevice(string name)
        {
            Name = name;
        }

        public string Name { get; protected set; }

        // Stand-in only: holds a control at this value until set again; seen from the device's next frame.
        public void SetControl(InputControlType control, float value)
        {
            rawValues[control] = value;
        }

        public InputControl GetControl(InputControlType control)
        {
            InputControl inputControl;
            if (!controls.TryGetValue(control, out inputControl))
            {
                inputControl = new InputControl(this, control);
                controls[control] = inputControl;
            }
            return inputControl;
        }

        internal float RawValue(InputControlType control)
        {
            float value;
            return rawValues.TryGetValue(control, out value) ? value : 0f;
        }

        internal void Refresh()
        {
            int frame = Time.frameCount;
            if (frame == lastFrame)
                return;
            lastFrame = frame;
            foreach (KeyValuePair<InputControlType, float> raw in rawValues)
                GetControl(raw.Key);
            foreach (InputControl control in controls.Values)
                control.Commit(RawValue(control.Target));
        }
    }
}
