// Stand-in for the Steamworks.NET SteamManager component: created on first use, it stays across scenes,
// reports Steam as initialised (the stand-in service is always signed in) and runs the callbacks each frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    static SteamManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SteamManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SteamManager>();
            }
            return instance;
        }
    }

    public static bool Initialized
    {
        get { return Instance != null; }
    }

    void Update()
    {
        SteamAPI.RunCallbacks();
    }
}
