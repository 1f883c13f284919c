/*
 * Keeps one persistent input manager with static handles for the two Rewired players and a merged
 * view of both plus the system player. It also passes calls through to PlatformPC.InputAdapter and
 * mixes controller rumble. ShakeController queues timed rumble entries in a static list. Each
 * frame, Update sums each player's entries, clamps the sums to 0..1, counts entries down in
 * unscaled time and sends levels to the adapter only when they change. The first Awake initialises
 * the adapter, hooks CleanupAfterGame to the game-end event and survives scene loads, while later
 * copies destroy themselves.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using DG.Tweening;
using Rewired.Data;

public class PressureInputManager : MonoBehaviour
{
    //dual purse bindings handler
    public class FakePlayer
    {
        /// <summary>
        /// Both players are read on every query, so the two Player values passed to the constructor
        /// must be non-null.
        /// </summary>
        Player one;
        Player two;

        public FakePlayer(Player playerOne, Player playerTwo)
        {
            one = playerOne;
            two = playerTwo;
        }

        public float GetAxis(string action)
        {
            // Returns whichever of the three readings has the largest magnitude, keeping its sign.
            // On a tie the earlier reading wins, so player one beats player two and both beat the
            // system player. For example, 0.3, -0.8 and 0.5 yield -0.8.
            float playerOneInput = one.GetAxis(action);
            float playerTwoInput = two.GetAxis(action);
            float systemPlayerInput = ReInput.players.SystemPlayer.GetAxis(action);
            float maxInput = playerOneInput;
            if (Mathf.Abs(playerTwoInput) > Mathf.Abs(maxInput))
            {
                maxInput = playerTwoInput;
            }
            if(Mathf.Abs(systemPlayerInput) > Mathf.Abs(maxInput))
            {
                maxInput = systemPlayerInput;
            }
            
            return maxInput;
        }

        public bool GetButtonDown(string action)
        {
            return one.GetButtonDown(action) || two.GetButtonDown(action) || ReInput.players.SystemPlayer.GetButtonDown(action);
        }

        public bool GetButton(string action)
        {
            return one.GetButton(action) || two.GetButton(action) || ReInput.players.SystemPlayer.GetButton(action);
        }

        /// <summary>
        /// Like GetButtonDown, but input assigned to the system player is ignored.
        /// </summary>
        public bool GetButtonDownExceptSystemPlayer(string action)
        {
            return one.GetButtonDown(action) || two.GetButtonDown(action);
        }

        public bool GetAnyButtonDown()
        {
            return one.GetAnyButtonDown() || two.GetAnyButtonDown() || ReInput.players.SystemPlayer.GetAnyButtonDown();
        }
    }

    //PUBLIC FIELDS
    public static bool PlayerTwoActive = false;

    public static Player PlayerOne;
    public static Player PlayerTwo;
    public static FakePlayer AnyPlayer;
    public static bool MousePosChanged;

    private static PressureInputManager instance = null;

    /// <summary>
    /// Maps 0 to PlayerOne and 1 to PlayerTwo; any other id yields null.
    /// </summary>
    public static Player GetPlayer(int id)
    {
        if(id == 0)
        {
            return PlayerOne;
        }
        else if(id == 1)
        {
            return PlayerTwo;
        }

        return null;
    }

    /// <summary>
    /// Any argument other than PlayerOne, including null, returns PlayerOne.
    /// </summary>
    public static Player OtherPlayer(Player player)
    {
        if(player == PlayerOne)
        {
            return PlayerTwo;
        }
        else {
            return PlayerOne;
        }
    }

    /// <summary>
    /// ShakeController hands back the same object the list holds, so a caller that changes TimeLeft
    /// or the motor levels changes the running rumble.
    /// </summary>
    public class ControllerShakeInstance
    {
        public int PlayerID;
        public float TimeLeft;
        public float LeftMotorLevel;
        public float RightMotorLevel;
    }
    /// <summary>
    /// Static, so queued rumble outlives scene loads and is shared by every caller; only the
    /// surviving instance's Update drains it.
    /// </summary>
    private static List<ControllerShakeInstance> _controllerShakes = new List<ControllerShakeInstance>();

    //background controller shake levels
    private float _lastFramePlayerOneShakeLeft = 999;
    /// <summary>
    /// The 999 start values lie outside the clamped 0..1 range, so the first Update sends levels
    /// for both players.
    /// </summary>
    private float _lastFramePlayerOneShakeRight = 999;
    private float _lastFramePlayerTwoShakeLeft = 999;
    private float _lastFramePlayerTwoShakeRight = 999;

    void Awake()
    {
        if(instance != null)
        {
            // A later copy is destroyed at once, leaving the first instance as the only one
            // subscribed to game end; the log line below runs in both cases.
            DestroyImmediate(gameObject);
        }
        else
        {
            PlatformPC.InputAdapter.Init().Run();

            // GameManager.Instance must already exist when the first manager wakes.
            GameManager.Instance.OnGameEnded += CleanupAfterGame;
            instance = this;
            DontDestroyOnLoad(gameObject);

            var userDataStore = FindObjectOfType<UserDataStore_PlayerPrefs>();
            if (userDataStore != null)
            {
                userDataStore.Load();
            }
        }
        Debug.Log("pressure input manager created");
    }

    void OnDestroy()
    {
        // Checks hasInstance before touching GameManager.Instance during teardown.
        if (GameManager.hasInstance)
        {
            GameManager.Instance.OnGameEnded -= CleanupAfterGame;
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        float playerOneLeftMotor = 0;
        float playerOneRightMotor = 0;

        float playerTwoLeftMotor = 0;
        float playerTwoRightMotor = 0;

        // Runs backwards so RemoveAt does not shift entries not yet visited. An entry still adds
        // its levels in the frame it expires: with TimeLeft 0.01 and a 0.016 s frame it shakes
        // once, then is removed. Entries for ids other than 0 and 1 only count down.
        for (int i = _controllerShakes.Count - 1; i >= 0; i--)
        {
            if (_controllerShakes[i].PlayerID == 0)
            {
                playerOneLeftMotor += _controllerShakes[i].LeftMotorLevel;
                playerOneRightMotor += _controllerShakes[i].RightMotorLevel;
            }
            else if (_controllerShakes[i].PlayerID == 1)
            {
                playerTwoLeftMotor += _controllerShakes[i].LeftMotorLevel;
                playerTwoRightMotor += _controllerShakes[i].RightMotorLevel;
            }

            // Unscaled time lets rumble run out even while Time.timeScale is 0.
            _controllerShakes[i].TimeLeft -= Time.unscaledDeltaTime;
            if (_controllerShakes[i].TimeLeft <= 0.0f)
            {
                _controllerShakes.RemoveAt(i);
            }
        }

        // Overlapping shakes add up before clamping: left levels 0.7 and 0.6 give 1.3, which is
        // sent as 1.
        playerOneLeftMotor = Mathf.Clamp01(playerOneLeftMotor);
        playerOneRightMotor = Mathf.Clamp01(playerOneRightMotor);
        playerTwoLeftMotor = Mathf.Clamp01(playerTwoLeftMotor);
        playerTwoRightMotor = Mathf.Clamp01(playerTwoRightMotor);

        // Sending only on change keeps the adapter from being called every frame; when the last
        // entry expires the sums fall to 0, and that change stops the motors.
        if (_lastFramePlayerOneShakeLeft != playerOneLeftMotor || _lastFramePlayerOneShakeRight != playerOneRightMotor)
        {
            PlatformPC.InputAdapter.UpdateControllerShakeLevels(0, playerOneLeftMotor, playerOneRightMotor);
        }

        if (_lastFramePlayerTwoShakeLeft != playerTwoLeftMotor || _lastFramePlayerTwoShakeRight != playerTwoRightMotor)
        {
            PlatformPC.InputAdapter.UpdateControllerShakeLevels(1, playerTwoLeftMotor, playerTwoRightMotor);
        }

        _lastFramePlayerOneShakeLeft = playerOneLeftMotor;
        _lastFramePlayerOneShakeRight = playerOneRightMotor;

        _lastFramePlayerTwoShakeLeft = playerTwoLeftMotor;
        _lastFramePlayerTwoShakeRight = playerTwoRightMotor;
    }

    private void CleanupAfterGame()
    {
        // Drops player two and clears queued rumble for both players; the next Update sends zero
        // levels for any player that was shaking.
        PlayerTwoDropOut();

        StopShakeController(0);
        StopShakeController(1);
    }

    public static void TryToResolveMissingControllerAssignments()
    {
        PlatformPC.InputAdapter.TryToResolveMissingControllerAssignments();
    }

	public static ControllerType GetPlayerInputType(int playerID)
	{
        return PlatformPC.InputAdapter.GetPlayerInputType(playerID);
    }

    public static void UpdateInputKeyMaps()
    {
        PlatformPC.InputAdapter.UpdateInputKeyMaps();
    }

    public static bool KeyboardUsedAsInput()
    {
        return PlatformPC.InputAdapter.KeyboardUsedAsInput();
    }

    //PLAYER 2 STUFF
    public static void InitJoinInfo()
    {
		// Drops player two before refreshing the join info and showing the join text.
		PlatformPC.InputAdapter.PlayerTwoDropOut();
		PlatformPC.InputAdapter.UpdateJoinInfo();
        JoinInfo.ShowJoinText();
    }

    public static void PlayerTwoDropIn(Controller deviceUsed = null)
    {
		PlatformPC.InputAdapter.PlayerTwoDropIn(deviceUsed);
    }

    public static void PlayerTwoDropOut()
    {
		PlatformPC.InputAdapter.PlayerTwoDropOut();
    }

    public static void AssignLastActiveControllerToPlayerOne()
    {
        PlatformPC.InputAdapter.AssignLastActiveControllerToPlayerOne();
    }

    public static ControllerShakeInstance ShakeController(int playerID, float duration, float leftMotor, float rightMotor)
    {
        // Returns null without queuing when vibration is off in settings for that player or the
        // player is not alive; ids other than 0 and 1 skip both checks and are queued.
        if(playerID == 0)
        {
            if ((!SettingsData.sCurrentSettings.VibrationOne) || !PlayerInformation.PlayerOneAlive)
            {
                return null;
            }
        }
        if (playerID == 1)
        {
            if((!SettingsData.sCurrentSettings.VibrationTwo) || !PlayerInformation.PlayerTwoAlive)
            {
                return null;
            }
        }

        ControllerShakeInstance instance = new ControllerShakeInstance();
        instance.PlayerID = playerID;
        instance.TimeLeft = duration;
        instance.LeftMotorLevel = leftMotor;
        instance.RightMotorLevel = rightMotor;
        _controllerShakes.Add(instance);
        return instance;
    }

    public static void StopShakeController(int playerID)
    {
        // Removes only the queued entries; the motors stop on the next Update, when the zeroed
        // sums differ from the last levels sent.
        for (int i = _controllerShakes.Count - 1; i >= 0; i--)
        {
            if (_controllerShakes[i].PlayerID == playerID)
            {
                _controllerShakes.RemoveAt(i);
            }
        }
    }

    void OnApplicationQuit()
    {
        StopShakeController(0);
        StopShakeController(1);
        
        // Stops the motors through the adapter directly rather than waiting for Update to send the
        // zeroed levels.
        PlatformPC.InputAdapter.StopShakeController(0);
        PlatformPC.InputAdapter.StopShakeController(1);
    }
}
