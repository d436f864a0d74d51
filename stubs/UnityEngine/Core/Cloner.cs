// Instantiate's deep copy, following Unity's serialization rules for the copied fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(srcGo, map);
            Transform src = srcGo.m_Transform, t = copy.m_Transform;
            SceneManager.AddRoot(copy, null);
            if (position != null)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null && !worldSpace) t.SetParent(parent, false);
            else
            {
                t.localPosition = src.position;
                t.localRotation = src.rotation;
                if (parent != null) t.SetParent(parent, true);
            }
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, c.GetType(), map);
            copy.m_Name = srcGo.m_Name + "(Clone)";
            if (copy.activeInHierarchy) UnityPlayer.Activate(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, true) { tag = src.tag, layer = src.layer, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = go;
            Transform st = src.m_Transform;
            var t = (Transform)Activator.CreateInstance(st.GetType(), true);
            if (st is RectTransform sr) CopyFields(sr, t, typeof(RectTransform), map);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            go.AttachTransform(t);
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var cc = UnityPlayer.Construct(c.GetType(), go);
                if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(cc);
                UnityPlayer.Register(cc);
                map[c] = cc;
            }
            foreach (var child in st.m_Children)
            {
                var cg = CopyTree(child.m_GameObject, map);
                cg.m_Transform.m_Parent = t;
                t.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>());
            copy.m_Name = original.m_Name + "(Clone)";
            if (copy is ScriptableObject) { UnityPlayer.SendMessage(copy, "Awake"); UnityPlayer.SendMessage(copy, "OnEnable"); }
            return copy;
        }

        // The fields Unity would serialise on this type and its bases (all fields for the engine's own types).
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsNotSerialized) continue;
                    if (t.Assembly == s_Engine) { if (Serializable(f.FieldType)) yield return f; continue; }
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (Serializable(f.FieldType)) yield return f;
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }
        static bool Element(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsArray || t.IsGenericTypeDefinition) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return t.Assembly == s_Engine || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(type)) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (type == typeof(string)) return v ?? "";
            if (type.IsPrimitive || type.IsEnum || type.IsValueType && type.Assembly == s_Engine) return v;
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = v as Object;
                return o != null && map.TryGetValue(o, out var c) ? c : v;
            }
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var a = (Array)v;
                var r = Array.CreateInstance(et, a == null ? 0 : a.Length);
                for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, map, depth), i);
                return r;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(type);
                if (v != null) foreach (var e in (IList)v) r.Add(CopyValue(e, et, map, depth));
                return r;
            }
            if (depth > 7) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (!Element(type)) return v;
            if (v == null) { if (type.Assembly == s_Engine || type.GetConstructor(Type.EmptyTypes) == null) return null; v = Activator.CreateInstance(type); }
            var copy = type.IsValueType ? v : Activator.CreateInstance(type, true);
            CopyFields(v, copy, type, map, depth + 1);
            return copy;
        }

        // A new component's serialised List/array fields start empty rather than null.
        internal static void EmptyNullCollections(Component c)
        {
            if (c.GetType().Assembly == s_Engine) return;
            foreach (var f in SerializedFields(c.GetType()))
                if (f.GetValue(c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(c, CopyValue(null, f.FieldType, null, 0));
        }
    }
}
