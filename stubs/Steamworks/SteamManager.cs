// Stand-in for Steamworks.NET's SteamManager script: starts the in-memory Steam, runs its callbacks every frame, shuts it down when destroyed.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    public static bool Initialized
    {
        get { return s_instance != null && s_instance.m_bInitialized; }
    }

    private void Awake()
    {
        s_instance = this;
        m_bInitialized = SteamAPI.Init();
    }

    private void OnDestroy()
    {
        if (s_instance != this)
            return;
        s_instance = null;
        if (m_bInitialized)
            SteamAPI.Shutdown();
    }

    private void Update()
    {
        if (m_bInitialized)
            SteamAPI.RunCallbacks();
    }
}
