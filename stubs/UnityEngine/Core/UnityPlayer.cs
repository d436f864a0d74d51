// The frame loop of the Unity player: messages, Start, coroutines, end-of-frame destroys (driver API for host and tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        public static void Reset()
        {
            foreach (var mb in s_Behaviours) mb.m_Destroyed = mb.m_GameObject.m_Destroyed = true;
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            QuitRequested = false;
            Time.Reset();
            Resources.Reset();
            SceneManager.Reset();
            PlainState.Reset();
        }

        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !QuitRequested) { Step(); n++; }
            return n;
        }

        public static void Step()
        {
            Time.BeginFrame();
            SceneManager.ProcessPending();
            RunStarts();
            if (Time.TakeFixedStep())
            {
                Time.s_InFixed = true;
                ForEach("FixedUpdate");
                Time.s_InFixed = false;
                RunCoroutines(Phase.Fixed);
            }
            RunStarts();
            ForEach("Update");
            RunCoroutines(Phase.Update);
            Animator.UpdateAll();
            ForEach("LateUpdate");
            GUI.drawnLabels.Clear();
            ForEach("OnGUI");
            RunCoroutines(Phase.EndOfFrame);
            RunDestroys();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // ---- messages
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && !c.IsAbstract && c.GetParameters().Length <= 1 && (m == null || c.GetParameters().Length == 0)) m = c;
            s_Methods[(type, name)] = m;
            return m;
        }

        // Calls a message by reflection; exceptions are logged as Unity does. Start and others may be coroutines.
        internal static void SendMessage(Object c, string name)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                object r = m.Invoke(c, null);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException, c); }
        }

        static void ForEach(string message)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Started && b.isActiveAndEnabled) SendMessage(b, message);
        }

        static void RunStarts()
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && !b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    SendMessage(b, "Start");
                }
        }

        // ---- component life
        internal static Component Construct(Type type, GameObject go)
        {
            Component.s_Constructing = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                return c;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); throw; }
            finally { Component.s_Constructing = null; }
        }

        internal static void Register(Component c) { if (c is MonoBehaviour mb) s_Behaviours.Add(mb); }

        internal static void AwakeAndEnable(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                SendMessage(c, "Awake");
            }
            if (!c.m_Destroyed && c is Behaviour b && b.m_Enabled && c.m_GameObject.activeInHierarchy) SendMessage(c, "OnEnable");
        }

        // go has just become active in the hierarchy: Awake/OnEnable on it and on its active children.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && !(c is Transform)) AwakeAndEnable(c);
            foreach (var t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf) Activate(t.m_GameObject);
        }

        // go has just become inactive in the hierarchy: OnDisable and its coroutines stop, children too.
        internal static void Deactivate(GameObject go)
        {
            foreach (var t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf) Deactivate(t.m_GameObject);
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) foreach (var co in mb.m_Coroutines.ToArray()) co.Stop();
                if (c is Behaviour b && b.m_Enabled && c.m_Awoken) SendMessage(c, "OnDisable");
            }
        }

        // ---- destroy
        internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        static void RunDestroys()
        {
            var due = s_DestroyQueue.FindAll(p => p.Value <= Time.time);
            s_DestroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) if (!p.Key.m_Destroyed) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                else SceneManager.RemoveRoot(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.m_GameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) foreach (var co in mb.m_Coroutines.ToArray()) co.Stop();
                if (c is Behaviour b && b.m_Enabled && c.m_Awoken && c.m_GameObject.activeInHierarchy) SendMessage(c, "OnDisable");
                if (c.m_Awoken) SendMessage(c, "OnDestroy");
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var t in go.m_Transform.m_Children.ToArray()) DestroyTree(t.m_GameObject);
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) foreach (var co in mb.m_Coroutines.ToArray()) co.Stop();
                if (c.m_Awoken && !(c is Transform)) SendMessage(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        // ---- coroutines
        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
                return null;
            }
            var co = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void Forget(Coroutine co) { s_Coroutines.Remove(co); }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.Stop(); return; }
                var e = co.m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, co.m_Owner); co.Stop(); return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                return;
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.m_Wait;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update || co.m_WaitFrame == Time.frameCount) return false;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            // Any other yielded value, yield null included, resumes at the next frame's Update.
            // Unity gives some yield instructions, such as WaitForSeconds, a wait of their own,
            // which this check does not.
            return true;
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && Ready(co, phase)) Advance(co);
        }
    }

    public static class Time
    {
        internal static bool s_InFixed;
        static float s_DeltaTime, s_Time, s_FixedTime;
        static int s_FrameCount;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
        /// <summary>
        /// This is always 0.02 here, whatever the timeScale; Unity reports the real duration of the
        /// last frame.
        /// </summary>
        public static float unscaledDeltaTime { get { return 0.02f; } }
        /// <summary>
        /// This gives the same value inside FixedUpdate, where Unity returns fixedTime instead.
        /// </summary>
        public static float time { get { return s_Time; } }
        public static int frameCount { get { return s_FrameCount; } }

        internal static void Reset()
        {
            s_DeltaTime = s_Time = s_FixedTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame()
        {
            s_FrameCount++;
            // Each frame counts as a fixed 0.02 s of unscaled time, so at timeScale 0.5 deltaTime
            // is 0.01 and time advances 0.01 per frame; Unity measures frame length from the real
            // clock.
            s_DeltaTime = 0.02f * timeScale;
            s_Time += s_DeltaTime;
        }

        // One fixed step when scaled time has caught up with it (one per frame at timeScale 1, none when paused).
        internal static bool TakeFixedStep()
        {
            // At most one fixed step runs per frame, while Unity runs as many FixedUpdate calls as
            // the elapsed time needs. At timeScale 2, time gains 0.04 per frame but fixed time
            // only 0.02, so fixed steps fall further behind each frame.
            if (timeScale <= 0f || s_FixedTime + fixedDeltaTime > s_Time + 1e-5f) return false;
            s_FixedTime += fixedDeltaTime;
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            m_Owner = owner;
            m_Stack.Push(root);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            UnityPlayer.Forget(this);
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
    }
}
