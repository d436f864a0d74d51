// Stand-in for InControl's KeyCombo: a set of keys pressed together, read from InputManager's keyboard state.
using System.Collections.Generic;
using System.Linq;

namespace InControl
{
    public struct KeyCombo
    {
        private Key[] keys;

        public KeyCombo(params Key[] keys)
        {
            this.keys = keys.Where(k => k != Key.None).Distinct().OrderBy(k => k).ToArray();
        }

        public int IncludeCount { get { return keys == null ? 0 : keys.Length; } }

        public bool IsPressed
        {
            get { return IncludeCount > 0 && keys.All(InputManager.IsKeyPressed); }
        }

        // The keys held now; without modifiersAsKeys a left or right modifier counts as the plain modifier.
        public static KeyCombo Detect(bool modifiersAsKeys)
        {
            List<Key> pressed = new List<Key>();
            foreach (Key key in InputManager.PressedKeys)
                pressed.Add(modifiersAsKeys ? key : PlainModifier(key));
            return new KeyCombo(pressed.ToArray());
        }

        private static Key PlainModifier(Key key)
        {
            switch (key)
            {
                case Key.LeftShift: case Key.RightShift: return Key.Shift;
                case Key.LeftAlt: case Key.RightAlt: return Key.Alt;
                case Key.LeftCommand: case Key.RightCommand: return Key.Command;
                case Key.LeftControl: case Key.RightControl: return Key.Control;
                default: return key;
            }
        }

        public override string ToString()
        {
            return IncludeCount == 0 ? string.Empty : string.Join(" + ", keys);
        }

        public override bool Equals(object other)
        {
            return other is KeyCombo && this == (KeyCombo)other;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(KeyCombo a, KeyCombo b)
        {
            return a.ToString() == b.ToString();
        }

        public static bool operator !=(KeyCombo a, KeyCombo b)
        {
            return !(a == b);
        }
    }
}
