// Stand-in for InControl's PlayerActionSet: a player's actions, updated once a frame from their bindings.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        private List<PlayerAction> actions = new List<PlayerAction>();
        private List<PlayerOneAxisAction> oneAxisActions = new List<PlayerOneAxisAction>();
        private int lastFrame = -1;

        // The device the device bindings read; null reads InputManager.ActiveDevice.
        public InputDevice Device { get; set; }

        public InputDevice ActiveDevice { get { return Device ?? InputManager.ActiveDevice; } }

        protected PlayerAction CreatePlayerAction(string name)
        {
            return new PlayerAction(name, this);
        }

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            PlayerOneAxisAction action = new PlayerOneAxisAction(this, negativeAction, positiveAction);
            oneAxisActions.Add(action);
            return action;
        }

        /// <summary>
        /// The four actions are ignored, so the returned action is never refreshed and stays at
        /// zero, while InControl's two-axis action reads its X and Y from them.
        /// </summary>
        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            return new PlayerTwoAxisAction();
        }

        internal void AddPlayerAction(PlayerAction action)
        {
            actions.Add(action);
        }

        // Every action back to its default bindings.
        public void Reset()
        {
            foreach (PlayerAction action in actions)
                action.ResetBindings();
        }

        internal void Refresh()
        {
            int frame = Time.frameCount;
            if (frame == lastFrame)
                return;
            lastFrame = frame;

            InputDevice device = ActiveDevice;
            foreach (PlayerAction action in actions)
                action.Commit(action.ReadValue(device));
            foreach (PlayerOneAxisAction axis in oneAxisActions)
                axis.Commit(axis.positiveAction.CommittedValue - axis.negativeAction.CommittedValue);
        }
    }
}
