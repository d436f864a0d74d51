// Stand-in for InControl's BindingSource, KeyBindingSource and DeviceBindingSource: what an action is bound to.
namespace InControl
{
    public abstract class BindingSource
    {
        public abstract string Name { get; }

        // The value this source gives now; a device source reads the given device.
        internal abstract float GetValue(InputDevice device);

        public abstract override bool Equals(object other);
        public abstract override int GetHashCode();

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(BindingSource a, BindingSource b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class KeyBindingSource : BindingSource
    {
        public KeyCombo Control { get; private set; }

        public KeyBindingSource(KeyCombo keyCombo)
        {
            Control = keyCombo;
        }

        public KeyBindingSource(params Key[] keys)
        {
            Control = new KeyCombo(keys);
        }

        public override string Name { get { return Control.ToString(); } }

        internal override float GetValue(InputDevice device)
        {
            return Control.IsPressed ? 1f : 0f;
        }

        public override bool Equals(object other)
        {
            KeyBindingSource source = other as KeyBindingSource;
            return !ReferenceEquals(source, null) && source.Control == Control;
        }

        public override int GetHashCode()
        {
            return Control.GetHashCode();
        }
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; private set; }

        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }

        public override string Name { get { return Control.ToString(); } }

        internal override float GetValue(InputDevice device)
        {
            return device == null ? 0f : device.GetControl(Control).Value;
        }

        public override bool Equals(object other)
        {
            DeviceBindingSource source = other as DeviceBindingSource;
            return !ReferenceEquals(source, null) && source.Control == Control;
        }

        public override int GetHashCode()
        {
            return Control.GetHashCode();
        }
    }
}
