// Stands in for Steamworks.NET's SteamManager sample script (global namespace): it starts the Steam API in Awake.
// No Steam client runs here, so SteamAPI.Init fails and Initialized stays false.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    public static bool Initialized { get { return s_instance != null && s_instance.m_bInitialized; } }

    private void Awake()
    {
        if (s_instance != null) { Destroy(gameObject); return; }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized) Debug.LogWarning("[Steamworks.NET] SteamAPI_Init() failed: Steam is not running.");
    }

    private void OnDestroy()
    {
        if (s_instance == this) s_instance = null;
    }
}
