// Stands in for Unity's Mecanim (Animator, AnimatorStateInfo, AnimatorTransitionInfo, StateMachineBehaviour, RuntimeAnimatorController): parameters and a tiny state machine whose controller is data a test or a run supplies; the behaviours' callbacks fire.
using System.Collections.Generic;

namespace UnityEngine
{
    // The stand-in's controller: its states (the first is where an animator starts), which parameter
    // (a trigger, or a bool set true) moves to which state, and the behaviours every state carries.
    public class RuntimeAnimatorController : Object
    {
        public List<string> states = new List<string>();
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        private string stateName;

        internal AnimatorStateInfo(string stateName)
        {
            this.stateName = stateName;
        }

        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }
    }

    // Transitions are instant here, so there is never one in progress.
    public struct AnimatorTransitionInfo
    {
        public bool IsName(string name) { return false; }
    }

    public class Animator : Behaviour
    {
        private static readonly List<Animator> enabledAnimators = new List<Animator>();

        private RuntimeAnimatorController controller;
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        // Runtime state: a copy made by Instantiate starts afresh, as in Unity.
        [System.NonSerialized] private List<StateMachineBehaviour> behaviours;
        [System.NonSerialized] private string currentState;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; behaviours = null; currentState = null; }
        }

        // Triggers are bools the transition that uses them sets back to false.
        public void SetTrigger(string name) { bools[name] = true; triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; bools.TryGetValue(name, out v); return v; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(currentState);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            return new AnimatorTransitionInfo();
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in Behaviours()) if (b is T) return (T)b;
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> found = new List<T>();
            foreach (StateMachineBehaviour b in Behaviours()) if (b is T) found.Add((T)b);
            return found.ToArray();
        }

        // This animator's own copies of the controller's behaviours.
        private List<StateMachineBehaviour> Behaviours()
        {
            if (behaviours == null)
            {
                behaviours = new List<StateMachineBehaviour>();
                if (controller != null)
                    foreach (StateMachineBehaviour b in controller.behaviours) behaviours.Add(Instantiate(b));
            }
            return behaviours;
        }

        private void OnEnable() { if (!enabledAnimators.Contains(this)) enabledAnimators.Add(this); }
        private void OnDisable() { enabledAnimators.Remove(this); }

        // UnityPlayer.Step calls this once a frame, after Update and its coroutines, before LateUpdate (Unity's animation update).
        internal static void UpdateAll()
        {
            foreach (Animator a in enabledAnimators.ToArray())
                if (a != null && a.isActiveAndEnabled) a.Update();
        }

        internal static void ResetPlain() { enabledAnimators.Clear(); }

        // Enters the first state, follows one transition, then updates the state.
        private void Update()
        {
            if (controller == null) return;
            if (currentState == null && controller.states.Count > 0) Enter(controller.states[0]);

            foreach (KeyValuePair<string, string> t in controller.transitions)
            {
                if (t.Value == currentState || !GetBool(t.Key)) continue;
                if (triggers.Contains(t.Key)) bools[t.Key] = false;
                Switch(t.Value);
                break;
            }

            if (currentState == null) return;
            foreach (StateMachineBehaviour b in Behaviours().ToArray())
                b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        private void Switch(string state)
        {
            if (currentState != null)
            {
                AnimatorStateInfo old = GetCurrentAnimatorStateInfo(0);
                foreach (StateMachineBehaviour b in Behaviours().ToArray()) b.OnStateExit(this, old, 0);
            }
            Enter(state);
        }

        private void Enter(string state)
        {
            currentState = state;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in Behaviours().ToArray()) b.OnStateEnter(this, info, 0);
        }
    }
}
