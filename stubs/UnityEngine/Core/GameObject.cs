// Stands in for UnityEngine.GameObject: components, activation, tags and layers, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        internal bool m_IsAsset;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            bool rect = components.Contains(typeof(RectTransform));
            AttachTransform(rect ? new RectTransform() : new Transform());
            SceneManager.AddRoot(this, null);
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        // Used by the cloner: a bare object whose transform is given afterwards.
        internal GameObject(string name, bool bare) { m_Name = name; }

        internal void AttachTransform(Transform t)
        {
            t.m_GameObject = this;
            t.m_Awoken = true;
            m_Transform = t;
            m_Components.Insert(0, t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsAsset) return false; return true; }
        }
        public Scene scene { get { return new Scene(m_Transform.root.m_GameObject.m_Scene); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool parentActive = m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (!parentActive) return;
            if (value) UnityPlayer.Activate(this);
            else UnityPlayer.Deactivate(this);
        }

        // ---- components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in rc.m_Types)
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) new RectTransform().TakeOver(m_Transform);
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return m_Transform;
            Component c = UnityPlayer.Construct(componentType, this);
            m_Components.Add(c);
            UnityPlayer.Register(c);
            Cloner.EmptyNullCollections(c);
            if (activeInHierarchy) UnityPlayer.AwakeAndEnable(c);
            return c;
        }

        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in m_Components) if (c.GetType().Name == type) return c; return null; }
        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t) return t; return default(T); }
        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                yield return g;
                var ch = g.m_Transform.m_Children;
                for (int i = ch.Count - 1; i >= 0; i--)
                    if (includeInactive || ch[i].m_GameObject.m_ActiveSelf) stack.Push(ch[i].m_GameObject);
            }
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Descendants(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.m_Components.OfType<T>()).ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- finding
        internal static IEnumerable<GameObject> AllLive()
        {
            foreach (var s in SceneManager.LoadedScenes())
                foreach (var r in s.m_Roots.ToArray())
                    foreach (var g in r.Descendants(false)) yield return g;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool rootOnly = name.StartsWith("/");
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var g in AllLive())
                {
                    if (g.m_Name != parts[0] || (rootOnly && g.m_Transform.m_Parent != null)) continue;
                    var t = g.m_Transform.Find(parts[1]);
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            foreach (var g in AllLive()) if (g.m_Name == name) return g;
            return null;
        }
        /// <summary>
        /// An undefined tag just gives null here; Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { foreach (var g in AllLive()) if (g.m_Tag == tag) return g; return null; }
    }
}
