using System;
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine: no scene content, no prefab, fresh saves and PlayerPrefs.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test gets a fresh directory, so saves never carry over; Dispose deletes it.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Console.SetOut and UnityPlayer are process-wide, hence parallelization is off.
    /// </summary>
    protected GameTest()
    {
        Console.SetOut(log);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        UnityPlayer.Reset();
        InputManager.Reset();
        // A fixed seed makes generated levels repeat; a test may re-seed afterwards.
        UnityEngine.Random.InitState(1);
    }

    // A named object under its parent, as a prefab or a scene holds it.
    public static GameObject Child(GameObject parent, string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    protected static void Frames(int n) { for (int i = 0; i < n; i++) UnityPlayer.Step(); }

    // What the game logged; a script's exception is logged by the frame loop, as Unity does, so a test checks there was none.
    protected void AssertNoException() { Assert.DoesNotContain("Exception", log.ToString()); }

    public void Dispose()
    {
        UnityPlayer.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
