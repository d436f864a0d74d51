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
        private StickInputControl leftStick;
        private StickInputControl rightStick;
        private int lastFrame = -1;

        public InputDevice(string name)
        {
            Name = name;
            leftStick = new StickInputControl(this);
            rightStick = new StickInputControl(this);
        }

        public string Name { get; protected set; }
        public string Meta { get; set; }
        public bool IsAttached { get; internal set; }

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

        public InputControl this[InputControlType control] { get { return GetControl(control); } }

        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
        public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
        public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
        public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
        public InputControl Command { get { return GetControl(InputControlType.Command); } }
        public TwoAxisInputControl LeftStick { get { return leftStick; } }
        public TwoAxisInputControl RightStick { get { return rightStick; } }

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
            leftStick.Commit(RawValue(InputControlType.LeftStickRight) - RawValue(InputControlType.LeftStickLeft),
                RawValue(InputControlType.LeftStickUp) - RawValue(InputControlType.LeftStickDown));
            rightStick.Commit(RawValue(InputControlType.RightStickRight) - RawValue(InputControlType.RightStickLeft),
                RawValue(InputControlType.RightStickUp) - RawValue(InputControlType.RightStickDown));
        }
    }
}
