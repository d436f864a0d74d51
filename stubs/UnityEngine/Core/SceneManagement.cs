// Stands in for UnityEngine.SceneManagement: named scenes of root objects, filled by builders registered with UnityPlayer.RegisterScene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string m_Name;
        internal bool m_Loaded = true;
        internal readonly List<GameObject> m_Roots = new List<GameObject>();
        internal SceneData(string name) { m_Name = name; }
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data?.m_Name; } }
        /// <summary>
        /// Unity reports the scene asset's real path; this always assumes a file under
        /// Assets/Scenes.
        /// </summary>
        public string path { get { return m_Data == null ? "" : "Assets/Scenes/" + m_Data.m_Name + ".unity"; } }
        public bool isLoaded { get { return m_Data != null && m_Data.m_Loaded; } }
        /// <summary>
        /// An invalid Scene fails here with a NullReferenceException, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects() { return m_Data.m_Roots.ToArray(); }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene s && s.m_Data == m_Data; }
        public override int GetHashCode() { return m_Data == null ? 0 : m_Data.GetHashCode(); }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> s_Registered = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Action> s_Pending = new List<Action>();
        static SceneData s_Active, s_Building, s_DontDestroy;

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Building = s_DontDestroy = null;
            s_Active = new SceneData("Untitled");
            s_Loaded.Add(s_Active);
        }

        internal static void Register(string name, Action build)
        {
            s_Registered.RemoveAll(p => p.Key == name);
            s_Registered.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static IEnumerable<SceneData> LoadedScenes()
        {
            foreach (var s in s_Loaded.ToArray()) yield return s;
            if (s_DontDestroy != null) yield return s_DontDestroy;
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.m_Scene = scene ?? s_Building ?? s_Active;
            go.m_Scene.m_Roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) { go.m_Scene?.m_Roots.Remove(go); }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            if (s_DontDestroy == null) s_DontDestroy = new SceneData("DontDestroyOnLoad");
            RemoveRoot(go);
            AddRoot(go, s_DontDestroy);
        }

        // Loads requested during a frame happen at the start of the next one, as in Unity.
        internal static void ProcessPending()
        {
            var pending = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var a in pending) a();
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Loaded.ToArray()) Unload(s);
            // An unregistered name still becomes an empty loaded scene, after a Single load has
            // unloaded the rest; Unity logs an error and loads nothing.
            int index = s_Registered.FindIndex(p => p.Key == name);
            var scene = new SceneData(name);
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = scene;
            if (index < 0) return;
            var previous = s_Building;
            s_Building = scene;
            try { s_Registered[index].Value(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { s_Building = previous; }
        }

        static void Unload(SceneData s)
        {
            foreach (var go in s.m_Roots.ToArray()) Object.DestroyImmediate(go);
            s.m_Loaded = false;
            s_Loaded.Remove(s);
            if (s_Active == s) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(s_Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.m_Data == s_DontDestroy) return false;
            s_Active = scene.m_Data;
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.Find(s => s.m_Name == name)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { s_Pending.Add(() => Load(sceneName, mode)); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add(() =>
            {
                Load(sceneName, mode);
                op.m_Done = true;
            });
            return op;
        }

        /// <summary>
        /// The last loaded scene is unloaded too, leaving no active scene, whereas Unity refuses to
        /// unload the only loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            s_Pending.Add(() => { if (scene.m_Data != null && scene.m_Data.m_Loaded) Unload(scene.m_Data); op.m_Done = true; });
            return op;
        }
    }
}
