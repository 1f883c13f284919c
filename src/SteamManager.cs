using UnityEngine;
using System;
using System.Text;
using Steamworks;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour {
	private static SteamManager s_instance;
	private static bool s_EverInialized;

	private bool m_bInitialized;
	private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	private static SteamManager Instance {
		get {
			return s_instance;
		}
	}

	public static bool Initialized {
		get {
			return Instance != null && Instance.m_bInitialized;
		}
	}

    private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText) {
		Debug.LogWarning(pchDebugText);
	}

    /// <summary>
    /// Call once per session. A second instance destroys itself, and a re-init after a shutdown
    /// throws. On failure the application is told to quit.
    /// </summary>
    public void InitializeSteam()
    {
        Debug.Log("[Steamworks.NET] Trying to initialize steam!");
        if (s_instance != null)
        {
            Debug.Log("[Steamworks.NET] an instance is already initialized!");
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        if (s_EverInialized)
        {
            // This is almost always an error.
            // The most common case where you genuinely need to reset is for editor-only code that modifies the C++ side,
            // like with the MenuItem API for example.
            throw new System.Exception(@"Tried to Initialize the SteamAPI twice in one session!");
        }

        
        DontDestroyOnLoad(gameObject);

        if (!Packsize.Test())
        {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
        }

        if (!DllCheck.Test())
        {
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
        }


        try
        {

            // With app id 0 the Steamworks API is asked to relaunch through Steam if needed; when
            // it returns true this process quits so the relaunched one takes over.
            if (SteamAPI.RestartAppIfNecessary((AppId_t)0u))
            {
                Debug.Log("[Steamworks.NET] RestartAppIfNecessary returned true!");

            // Set before Application.Quit so other code can check that the quit is intentional.
            GameManager.applicationQuit = true;
            Application.Quit();                
                 return;
            }


        }
        catch (System.DllNotFoundException e)
        { // We catch this exception here, as it will be the first occurence of it.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
            GameManager.applicationQuit = true;
            Application.Quit();
            return;
        }

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/documentation/bootstrap_error
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
            GameManager.applicationQuit = true;
            Application.Quit();
            return;
        }
        Debug.Log("[Steamworks.NET] SteamAPI initialized successfully!");

        // Only set after Init succeeds, so a failed attempt does not block the session-wide
        // double-init check.
        s_EverInialized = true;
    }

	// This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
	void OnEnable() {
		// Runs before InitializeSteam on the first enable, so the hook gets set on a later enable
		// only.
		if (!m_bInitialized) {
			return;
		}

		if (m_SteamAPIWarningMessageHook == null) {
			// Set up our callback to recieve warning messages from Steam.
			// You must launch with "-debug_steamapi" in the launch args to recieve warnings.
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}
	}

	// OnApplicationQuit gets called too early to shutdown the SteamAPI.
	// Because the SteamManager should be persistent and never disabled or destroyed we can shutdown the SteamAPI here.
	// Thus it is not recommended to perform any Steam related work in other OnDestroy functions as the order of execution can not be garenteed upon Shutdown. Prefer OnDisable().
	void OnDestroy() {
		if (s_instance != this) {
			return;
		}

		s_instance = null;

		if (!m_bInitialized) {
			return;
		}

		// Shuts down only the instance that registered itself and initialized successfully;
		// duplicates return earlier.
		SteamAPI.Shutdown();
	}

	void Update() {
		if (!m_bInitialized) {
			return;
		}

		// Run Steam client callbacks
		SteamAPI.RunCallbacks();
	}
}
