// Stand-in for InControl's PlayerAction, PlayerOneAxisAction and PlayerTwoAxisAction: named actions over a binding list.
using System.Collections.Generic;

namespace InControl
{
    public class PlayerAction : OneAxisInputControl
    {
        private List<BindingSource> defaultBindings = new List<BindingSource>();
        private List<BindingSource> bindings = new List<BindingSource>();

        public PlayerActionSet Owner { get; private set; }

        /// <summary>
        /// The name argument is ignored here, so this action has no name, while InControl's
        /// PlayerAction keeps it as its Name.
        /// </summary>
        public PlayerAction(string name, PlayerActionSet owner)
        {
            Owner = owner;
            owner.AddPlayerAction(this);
        }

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

        public void RemoveBinding(BindingSource binding)
        {
            bindings.Remove(binding);
        }

        public void ResetBindings()
        {
            bindings = new List<BindingSource>(defaultBindings);
        }

        protected override void Refresh()
        {
            Owner.Refresh();
        }

        // The strongest of the bound keys and controls.
        internal float ReadValue(InputDevice device)
        {
            float value = 0f;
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
    }
}
