// Stand-in for InControl's InputManager: the attached devices and the keyboard state, both set by a test or the host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace InControl
{
    public static class InputManager
    {
        private static List<InputDevice> devices = new List<InputDevice>();
        private static HashSet<Key> pressedKeys = new HashSet<Key>();

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        public static ReadOnlyCollection<InputDevice> Devices { get { return devices.AsReadOnly(); } }

        /// <summary>
        /// Always the first attached device in this stub, or InputDevice.Null, whereas InControl
        /// reports the device most recently used.
        /// </summary>
        public static InputDevice ActiveDevice { get { return devices.Count > 0 ? devices[0] : InputDevice.Null; } }

        public static bool AnyKeyIsPressed { get { return pressedKeys.Count > 0; } }

        public static void AttachDevice(InputDevice device)
        {
            if (devices.Contains(device))
                return;
            devices.Add(device);
            if (OnDeviceAttached != null)
                OnDeviceAttached(device);
        }

        // Stand-in only: holds a keyboard key down or lets it go.
        public static void SetKeyPressed(Key key, bool pressed)
        {
            if (pressed)
                pressedKeys.Add(key);
            else
                pressedKeys.Remove(key);
        }

        // Stand-in only: no device, no key held, no listener (tests call it with UnityPlayer.Reset).
        public static void Reset()
        {
            devices.Clear();
            pressedKeys.Clear();
            OnDeviceAttached = null;
            OnDeviceDetached = null;
        }

        internal static bool IsKeyPressed(Key key)
        {
            switch (key)
            {
                case Key.Shift: return pressedKeys.Contains(Key.Shift) || pressedKeys.Contains(Key.LeftShift) || pressedKeys.Contains(Key.RightShift);
                case Key.Alt: return pressedKeys.Contains(Key.Alt) || pressedKeys.Contains(Key.LeftAlt) || pressedKeys.Contains(Key.RightAlt);
                case Key.Command: return pressedKeys.Contains(Key.Command) || pressedKeys.Contains(Key.LeftCommand) || pressedKeys.Contains(Key.RightCommand);
                case Key.Control: return pressedKeys.Contains(Key.Control) || pressedKeys.Contains(Key.LeftControl) || pressedKeys.Contains(Key.RightControl);
                default: return pressedKeys.Contains(key);
            }
        }

        internal static IEnumerable<Key> PressedKeys { get { return pressedKeys.OrderBy(k => k).ToArray(); } }
    }
}
