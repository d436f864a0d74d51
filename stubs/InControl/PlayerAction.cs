// Stand-in for InControl's PlayerAction, PlayerOneAxisAction and PlayerTwoAxisAction: named actions over a binding list.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public class PlayerAction : OneAxisInputControl
    {
        private List<BindingSource> defaultBindings = new List<BindingSource>();
        private List<BindingSource> bindings = new List<BindingSource>();
        private float setValue;

        public string Name { get; private set; }
        public PlayerActionSet Owner { get; private set; }

        public PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            owner.AddPlayerAction(this);
        }

        public ReadOnlyCollection<BindingSource> Bindings { get { return bindings.AsReadOnly(); } }

        public void AddDefaultBinding(BindingSource binding)
        {
            if (!defaultBindings.Contains(binding))
                defaultBindings.Add(binding);
            AddBinding(binding);
        }

        public void AddDefaultBinding(params Key[] keys)
        {
            AddDefaultBinding(new KeyBindingSource(keys));
        }

        public void AddDefaultBinding(KeyCombo keyCombo)
        {
            AddDefaultBinding(new KeyBindingSource(keyCombo));
        }

        public void AddDefaultBinding(InputControlType control)
        {
            AddDefaultBinding(new DeviceBindingSource(control));
        }

        public bool AddBinding(BindingSource binding)
        {
            if (binding == null || bindings.Contains(binding))
                return false;
            bindings.Add(binding);
            return true;
        }

        public bool HasBinding(BindingSource binding)
        {
            return bindings.Contains(binding);
        }

        public void RemoveBinding(BindingSource binding)
        {
            bindings.Remove(binding);
        }

        public bool ReplaceBinding(BindingSource findBinding, BindingSource withBinding)
        {
            int index = bindings.IndexOf(findBinding);
            if (index < 0 || withBinding == null)
                return false;
            if (bindings.Contains(withBinding))
                bindings.RemoveAt(index);
            else
                bindings[index] = withBinding;
            return true;
        }

        public void ClearBindings()
        {
            bindings.Clear();
        }

        public void ResetBindings()
        {
            bindings = new List<BindingSource>(defaultBindings);
        }

        // Stand-in only: holds the action pressed (value 1) or released until set again; IsPressed/WasPressed/WasReleased see it from the next update of the set.
        public void SetPressed(bool pressed)
        {
            setValue = pressed ? 1f : 0f;
        }

        // Stand-in only: as SetPressed, with an analogue value (0 = released).
        public void SetValue(float value)
        {
            setValue = value;
        }

        protected override void Refresh()
        {
            Owner.Refresh();
        }

        // The strongest of the set value and the bound keys and controls.
        internal float ReadValue(InputDevice device)
        {
            float value = setValue;
            foreach (BindingSource binding in bindings)
            {
                float bound = binding.GetValue(device);
                if (System.Math.Abs(bound) > System.Math.Abs(value))
                    value = bound;
            }
            return value;
        }
    }

    public class PlayerOneAxisAction : OneAxisInputControl
    {
        private PlayerActionSet owner;
        internal PlayerAction negativeAction;
        internal PlayerAction positiveAction;

        internal PlayerOneAxisAction(PlayerActionSet owner, PlayerAction negativeAction, PlayerAction positiveAction)
        {
            this.owner = owner;
            this.negativeAction = negativeAction;
            this.positiveAction = positiveAction;
        }

        protected override void Refresh()
        {
            owner.Refresh();
        }
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        private PlayerActionSet owner;
        internal PlayerAction negativeXAction;
        internal PlayerAction positiveXAction;
        internal PlayerAction negativeYAction;
        internal PlayerAction positiveYAction;

        internal PlayerTwoAxisAction(PlayerActionSet owner, PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            this.owner = owner;
            this.negativeXAction = negativeXAction;
            this.positiveXAction = positiveXAction;
            this.negativeYAction = negativeYAction;
            this.positiveYAction = positiveYAction;
        }

        protected override void Refresh()
        {
            owner.Refresh();
        }
    }
}
