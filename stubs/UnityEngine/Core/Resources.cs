// Stands in for UnityEngine.Resources: assets registered by a test or a run; blank placeholders for art.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> s_Placeholders = new Dictionary<(string, Type), Object>();

        static string Clean(string path) { return path.Replace('\\', '/').Trim('/'); }

        // Supplies the asset Load returns for this path; a GameObject becomes a prefab, outside every scene.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                if (go.activeInHierarchy) UnityPlayer.Deactivate(go);
                SceneManagement.SceneManager.RemoveRoot(go);
                go.m_Scene = null;
                go.m_IsAsset = true;
            }
            s_Assets[Clean(path)] = asset;
        }

        internal static void Reset() { s_Assets.Clear(); s_Placeholders.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Clean(path);
            if (s_Assets.TryGetValue(path, out var asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.GetComponent(systemTypeInstance);
                return null;
            }
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract
                || systemTypeInstance == typeof(Object)) return null;
            // A missing path gives a blank asset named after its last path part, cached per path
            // and type, where Unity returns null.
            if (!s_Placeholders.TryGetValue((path, systemTypeInstance), out var blank))
            {
                blank = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) ? ScriptableObject.CreateInstance(systemTypeInstance)
                      : (Object)Activator.CreateInstance(systemTypeInstance, true);
                blank.name = path.Substring(path.LastIndexOf('/') + 1);
                s_Placeholders[(path, systemTypeInstance)] = blank;
            }
            return blank;
        }

        public static Object[] LoadAll(string path)
        {
            path = Clean(path);
            return s_Assets.Where(p => p.Key == path || path == "" || p.Key.StartsWith(path + "/")).OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value).ToArray();
        }
    }
}
