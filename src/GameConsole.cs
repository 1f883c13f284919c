/*
 * Runs an in-game debug console for a Unity scene and hosts the cheat and test commands it
 * triggers. Update reads keys to open the animated panel, cycle Tab completions, recall earlier
 * input and page the output. Evaluate splits a typed line on spaces and looks up the first word in
 * the Commands array. It parses the remaining words into the bool, float and string parameter
 * fields, then calls the command's TargetFunction by name through SendMessage. Each handler reads
 * those shared fields, so they stay valid only until the next command is evaluated. At Start,
 * lines from an init file next to the game data folder are run through the same Evaluate path.
 */
using UnityEngine;
using UnityEngine.UI;
using System; //for tostring method used to display float in the console
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake stores the last awakened instance in the static field, so other scripts reach the console
/// through GameConsole.instance rather than a direct reference.
/// </summary>
public class GameConsole : MonoBehaviour {

	[System.Serializable]
	public struct ConsoleCommand {
		public string Command;
		/// <summary>
		/// Passed to SendMessage with a null argument, so it must name a parameterless method on a
		/// component of this GameObject; a misspelled name fails silently because
		/// DontRequireReceiver is used.
		/// </summary>
		public string TargetFunction;
		/// <summary>
		/// Printed next to the command by PrintHelp.
		/// </summary>
		public string Helpstring;
	}

	/// <summary>
	/// Combined with the folder above Application.dataPath, but only when the --debug-mode argument
	/// is present; otherwise the path stays unset and File.Exists in LoadAndParseInitFile returns
	/// false.
	/// </summary>
	private const string cConsoleInitFileName = "console_init.txt";
	/// <summary>
	/// SetGUIScale divides this reference size by its factor, so a factor of 1.5 gives a reference
	/// resolution of 1280 by 720.
	/// </summary>
	public const float cReferenceResolutionWidth = 1920f;
	public const float cReferenceResolutionHeight = 1080f;

	/// <summary>
	/// Gates the toggle key, the Ctrl+R reload and the playtest GUI buttons in Update.
	/// </summary>
	public bool ConsoleAccess;
	public GameObject ConsolePanel;
	public GameObject CheatMenu;
	public static GameConsole instance;					//singelton (static instance to be accessed externaly)
	/// <summary>
	/// Static, so other scripts can read it without a console reference; ToggleConsole writes it
	/// from the animator's flipped "Open" bool.
	/// </summary>
	public static bool open;							//is the console open or closed?
	private Animator mAnimator;							//component for opening and closing the panel
	/// <summary>
	/// Checked in Update before every other key except the playtest toggle, and only while
	/// ConsoleAccess is set.
	/// </summary>
	public KeyCode ToggleConsoleKey;					//which key opens & closes the console?
	public InputField InputArea;						//inputfield component for entering commands				
	public Text OutputArea;								//text component in which all output is viewed
	public ScrollRect ScrollView;						//scroll rect component of output textfield	
	public GameObject PhysicsMonitor;					// show/hide PhysicMonitor
	public GameObject SpawnMonitor;						// show/hide SpawMonitor
	/// <summary>
	/// Given in the output text's own units; Update divides it by the text height to get a
	/// normalized scroll step.
	/// </summary>
	public float ScrollIncrement;						//increment of scrolling up and down	
	public Image FadeToBlackImage;						//image used for fading to black

	/// <summary>
	/// Used only by EquipWeapon to look up the icon for each mount slot; when it is null, weapons
	/// are equipped without an icon.
	/// </summary>
	public WeaponDatabase weaponDatabase;				//to get the icons of the weapons

	/// <summary>
	/// Searched in order, so if two entries share a Command string, FindCommand returns the first.
	/// </summary>
	public ConsoleCommand[] Commands;					//list of all commands (= strings + functions) for the autocomplete

	public GameObject ScoreGUI;							//so it can be turned off on the title screen
	public GameObject PlayTestGUI;						//playtest feature set

	/// <summary>
	/// True only between FocusInput and DefocusInput. Tab, the arrow keys, paging and
	/// EvaluateFromUI all do nothing while it is false.
	/// </summary>
	private bool mActive;

	/// <summary>
	/// Replaced on each command by FetchParameters. A kind that received no words is left null
	/// rather than empty, so every handler checks both null and Length.
	/// </summary>
	private bool[] mBoolParams;							//parameters given with the command
	private float[] mFloatParams;
	private string[] mStringParams;

	/// <summary>
	/// An empty value means the next Tab starts a fresh search. While it holds text, repeated Tabs
	/// cycle through mMatches.
	/// </summary>
	private string mLastSubString = string.Empty;		//tracks last autocomplete substring typed
	private int mMatchIndex;							//tracks which matches we have given so far
	private List<string> mMatches = new List<string>(); //storing the matches for finding them with keys presses
	/// <summary>
	/// Set just before AutoComplete writes a match into the field, so the change event that follows
	/// does not reset the ongoing completion.
	/// </summary>
	private bool mSkipNextSubstringClear;				//needed to skip clearing of substring 

	/// <summary>
	/// Index 0 holds the newest command. Evaluate inserts at the front and trims from the back once
	/// CommandCacheSize is exceeded.
	/// </summary>
	private List<string> mCommandCache = new List<string>();	//last 32 entered commands can be recalled from cache
	/// <summary>
	/// Reset to 0 after each evaluated command, so the first Up press recalls the most recent
	/// entry.
	/// </summary>
	private int mCommandCacheIndex;								//tracks which cached command we have given so far
	public int CommandCacheSize = 32;

	/// <summary>
	/// Also drives the show or hide branch in ShowSectorMapCoordinates, so if the parameter is
	/// missing, the previous value is reapplied.
	/// </summary>
	public bool CONF_ShowSectorCoordinates;             //Die Sectorroad Koordinaten werden über den Lkws angezeigt
	public bool CONF_ShowAiKeys;                        //Boolean für die AI Targets
	public bool CONF_ShowAveragePlayerFrontBack;		//Boolean für die Average Position of BOTH Players

	public GameObject EntityInfoPrefab;
	public GameObject AiKeyInfoPrefab;

    //InputData
    private Rewired.Player mInputPlayer;

	string mConsoleInitPath;

    /// <summary>
    /// The name of every prefab must be unique when lowercased. Awake adds them with
    /// Dictionary.Add, which throws on a duplicate key.
    /// </summary>
    public GameObject[] AllBuggyAddonPrefabs;   //To be able to equip weapons & add-ons via console
    /// <summary>
    /// Keys have the form "&lt;name&gt;_lvl&lt;n&gt;" in lower case, for example "gun_lvl2",
    /// matching the string that EquipWeapon builds.
    /// </summary>
    Dictionary<string, GameObject> buggyAddonPrefabsDict;  //... so that we don't have to search the whole array every time

    //powerUps
    public GameObject PowerupInvulnerability;
    public GameObject PowerupLove;
    public GameObject PowerupDoubleDamage;
	public GameObject PowerupSplit;
	public GameObject PowerupSticky;
	public GameObject PowerupRapidFire;

	//Cheat stuff
	Coroutine autokillEnemiesCR;
	public GameObject autokillEnemiesEffectPrefab;
	GameObject autokillEnemiesEffect;
	/// <summary>
	/// Kept parallel to autokillEnemiesAI: index i in both lists refers to the same spawned enemy,
	/// so each add and removal is done on both lists together.
	/// </summary>
	List<Damageable> autokillEnemiesDmg = new List<Damageable>();
	List<AIBase> autokillEnemiesAI = new List<AIBase>();

    void Awake()
    {

        //Add dictionary with all possible addon objects
        buggyAddonPrefabsDict = new Dictionary<string, GameObject>();

        // Each prefab name is lowercased so that the lookup in EquipWeapon ignores case.
        for (int i = 0; i < AllBuggyAddonPrefabs.Length; i++)
        {
            buggyAddonPrefabsDict.Add(AllBuggyAddonPrefabs[i].name.ToLower(), AllBuggyAddonPrefabs[i]);
        }

		string[] args = Environment.GetCommandLineArgs();

		ConsoleAccess = false;

		// Only with the --debug-mode argument is the init file path set up; without it,
		// LoadAndParseInitFile finds nothing to run.
		if (GenericSingletonBehaviour<CommandLineArguments>.Instance.ArgumentExists("--debug-mode"))
		{
			ConsoleAccess = true;
			mConsoleInitPath = System.IO.Path.Combine(System.IO.Path.GetFullPath(Application.dataPath + "/.."), cConsoleInitFileName);
		}

		ConsoleAccess = false;
        CheatMenu = null;

		// Any later GameConsole to awaken replaces this reference.
		instance = this;

        mAnimator = GetComponent<Animator>();
        // Rewired player 0 provides the "Select" button checked in Update and the keyboard maps
        // that TogglePlaytestGUI switches off.
        mInputPlayer = Rewired.ReInput.players.GetPlayer(0);
	}

	void Start() {
		// Runs before the UI setup below. Each executed line calls FocusInput through Evaluate,
		// which is why input is defocused again shortly afterwards.
		LoadAndParseInitFile();

        // Delayed by 0.1 seconds so that it runs after any focus taken by init file commands and
        // by the input field during its first frames.
        Invoke("DefocusInput", 0.1f);

        // Player one's GUI is always shown at start. Player two's GUI is shown only in multi mode.
        ShowPlayerGameUI(true, 0);
        if(PlayerSpawn.Mode == PlayerSpawn.PlayerMode.single)
        {
            ShowPlayerGameUI(false, 1);
        }
        else
        {
            ShowPlayerGameUI(true, 1);
        }

		if (CheatMenu != null)
        {
            // The spawned menu is parented to this transform, then its scale is reset to 1 and its
            // anchored position to zero, so the parent's scale and position do not distort it.
            GameObject b = Instantiate(CheatMenu, Vector3.zero, Quaternion.identity) as GameObject;
            b.transform.SetParent(transform);
            RectTransform rectTransform = b.GetComponent<RectTransform>();
            rectTransform.localScale = Vector3.one;
            rectTransform.anchoredPosition = Vector2.zero;
        }
	}

	void Update() {
		if (ConsoleAccess)
        {
            // Sits outside the else-if chain below, so it can fire in the same frame as one of the
            // console keys.
            if (mInputPlayer.GetButtonDown("Select") || Input.GetKeyDown(KeyCode.F12))
            {
                TogglePlaytestGUI();
            }
        }

		// Only one branch of this chain runs per frame, and the toggle key takes precedence over
		// all the others.
		if (Input.GetKeyDown(ToggleConsoleKey) && ConsoleAccess) {
			ToggleConsole();
		}
		else if (ConsoleAccess && Input.GetKeyDown(KeyCode.R) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
        {
            RelaodLevel();
        }
		else if (Input.GetKeyDown(KeyCode.Tab) && mActive) {
			AutoComplete();
		}
		else if (Input.GetKeyDown(KeyCode.UpArrow) && mActive) {
			NextCommandFromCache();
		}
		else if (Input.GetKeyDown(KeyCode.DownArrow) && mActive) {
			PreviousCommandFromCache();
		}
		else if (Input.GetKeyDown(KeyCode.PageUp) && mActive) {
			//scroll output up by an increment (only if there is outside content of course. otherwise stick to bottom)
			float normIncrement = ScrollIncrement/OutputArea.rectTransform.sizeDelta.y;
            
			// Paging only scrolls when the text is taller than the scroll view. For example, a
			// ScrollIncrement of 100 over 2000 units of text moves 0.05 of the range, clamped to 0
			// through 1.
			Vector2 textSizeDelta = OutputArea.rectTransform.sizeDelta;
			if (textSizeDelta.y > ScrollView.GetComponent<RectTransform>().sizeDelta.y)
            {	
				ScrollView.verticalNormalizedPosition = Mathf.Clamp(ScrollView.verticalNormalizedPosition + normIncrement,0,1);
			}
			else {
				// Text that fits in the view is pinned to position 0, which is the bottom of a
				// vertical ScrollRect.
				ScrollView.verticalNormalizedPosition = 0f;
			}
		}
		else if (Input.GetKeyDown(KeyCode.PageDown) && mActive) {
			//scroll output down by an increment
			float normIncrement = ScrollIncrement/OutputArea.rectTransform.sizeDelta.y;
            
			Vector2 textSizeDelta = OutputArea.rectTransform.sizeDelta;
			if (textSizeDelta.y > ScrollView.GetComponent<RectTransform>().sizeDelta.y) {
            	ScrollView.verticalNormalizedPosition = Mathf.Clamp(ScrollView.verticalNormalizedPosition - normIncrement,0,1);
			}
			else {
				// Same fallback as for PageUp: when there is no overflow, the view is pinned to
				// the bottom.
				ScrollView.verticalNormalizedPosition = 0f;
			}
		}
	}

	/// <summary>
	/// Flips the animator's "Open" bool and fires "Toggle". It leaves mActive unchanged, so input
	/// focus is handled elsewhere.
	/// </summary>
	void ToggleConsole() {
		open = !mAnimator.GetBool("Open");
		mAnimator.SetBool("Open",open);
		mAnimator.SetTrigger("Toggle");
	}

	void FocusInput() {
		// The field is both activated and selected so that typing reaches it right away; mActive
		// is then set to let the console keys through.
		InputArea.ActivateInputField();
		InputArea.Select();
		mActive = true;
	}

	void DefocusInput() {
		mActive = false;
		InputArea.DeactivateInputField();
	}

	/// <summary>
	/// UI submissions are ignored while the console is not focused. Accepted ones go to Evaluate
	/// with calledRemotely set to false.
	/// </summary>
	public void EvaluateFromUI(string command) {
		if (!mActive) {
			return;
		}
		Evaluate(command, false);
	}

	//This is executed when pressing the enter key
	public void Evaluate(string command, bool calledRemotely) {
		string[] commandWords;    //Splitting the input string into words every 'space' character
		// Splitting on single spaces means two spaces in a row produce an empty word, which
		// reaches FetchParameters as an empty string parameter.
		commandWords = command.Split(' ');

		// An empty command line gives [""]. No command matches it unless one has an empty Command
		// string, and because the Length check fails, no error line is printed either.
		ConsoleCommand? currentCommand = FindCommand(commandWords[0]);
		if (currentCommand != null) {
			// Parameters must be stored before SendMessage, because the target method reads them
			// from the fields rather than receiving them as arguments.
			FetchParameters(commandWords);
			// SendMessage calls the named method on every MonoBehaviour of this GameObject that
			// has it. DontRequireReceiver keeps a missing method from logging an error.
			SendMessage(((ConsoleCommand)currentCommand).TargetFunction, null, SendMessageOptions.DontRequireReceiver);
		}
		else if (command.Length > 0) {
			Output("<color=#ff6600>Command not found: '" + command + "'</color>");
		}
		FocusInput();
		// Clearing the text may fire the field's change event. The explicit ClearSubString call
		// after it makes sure the next Tab starts a fresh completion either way.
		InputArea.text = string.Empty;
		ClearSubString(string.Empty);

		mCommandCacheIndex = 0;
		// A line identical to the newest cache entry is not stored again. For example, "help"
		// entered twice in a row leaves a single entry. Lines that are not commands, and empty
		// lines, are still cached.
		if (mCommandCache.Count < 1 || mCommandCache[0] != command) {
			mCommandCache.Insert(0, command);
			if (mCommandCache.Count > CommandCacheSize) {
				mCommandCache.RemoveAt(mCommandCache.Count - 1);
			}
		}
	}

	void Output(string msg) {
		// Each message goes on its own new line. The text grows until ClearOutput empties it, and
		// rich-text color tags are rendered by the Text component.
		OutputArea.text += "\n" + msg;
	}

	/// <summary>
	/// Linear search that returns the first exact, case-sensitive match. It returns null when
	/// nothing matches, which is why the return type is a nullable struct.
	/// </summary>
	ConsoleCommand? FindCommand(string enteredCommand) {
		foreach (var c in Commands) {
			if (c.Command == enteredCommand) {
				return c;
			}
		}
		return null;
	}

	void FetchParameters(string[] commandWords) {
		//take the rest of the typed words, look for booleans, floats and strings, and store them into arrays
		List<bool> boolParams = new List<bool>();
		List<float> floatParams = new List<float>();
		List<string> stringParams = new List<string>();
		// All three arrays are reset first, so a command never sees parameters left over from the
		// previous one.
		mBoolParams = null;
		mFloatParams = null;
		mStringParams = null;
		for (int i = 1; i < commandWords.Length; ++i) {
			// Only these four spellings count as booleans. "1" and "TRUE" do not, though "1" still
			// becomes a float.
			switch (commandWords[i])
			{
				case "True":
				case "true":
					boolParams.Add(true);
					break;
				case "False":
				case "false":
					boolParams.Add(false);
					break;
				default:
					break;
			}
			
			float tryConvert;
			// A word can land in several lists at once. "setTimescale 0.5" yields float [0.5] and
			// string ["0.5"]; "godmode true" yields bool [true] and string ["true"].
			// float.TryParse uses the current culture, so the decimal separator it accepts depends
			// on the system settings.
			if (float.TryParse(commandWords[i], out tryConvert)) {
				floatParams.Add(tryConvert);
			}
			// Every parameter word, numbers and booleans included, is also added as a string.
			// Handlers that check a string first must take this into account.
			stringParams.Add(commandWords[i]);
		}
		if (boolParams.Count > 0) {
			mBoolParams = boolParams.ToArray();
		}
		if (floatParams.Count > 0) {
			mFloatParams = floatParams.ToArray();
		}
		if (stringParams.Count > 0) {
			mStringParams = stringParams.ToArray();
		}
	}

	//This function is called with key down input (tab key)
	void AutoComplete() {
		if (InputArea.text != string.Empty) {
			if (mLastSubString == string.Empty) {
				mLastSubString = InputArea.text;
				mMatches.Clear();
				mMatchIndex = 0;
				foreach (ConsoleCommand c in Commands) {
					//if there hasn't been a previous autocomplete yet for this substring, save all matches in an array
					//		else take them from that array for faster look up
					if (c.Command.StartsWith(mLastSubString)) {
						mMatches.Add(c.Command);
					}
				}
			}
			// With no matches, the field keeps the typed text. The index goes to 1 and is reset to
			// 0 below.
			if (mMatchIndex <= mMatches.Count-1) {
				mSkipNextSubstringClear = true;			//to avoid that the substring gets cleared by the InputEdit Event
				InputArea.text = mMatches[mMatchIndex];
			}
			
			mMatchIndex++;
			if (mMatchIndex >= mMatches.Count) {			//if we reach the end of the matches, go back to start of the match list
					mMatchIndex = 0;
			}
		}
		// Puts the caret after the inserted text, even when the field was empty and nothing was
		// completed.
		InputArea.MoveTextEnd(false);
	}

	//Clears the auto complete substring when the inputarea is changed
	public void ClearSubString(string s) {
		//if we set the autocomplete text we do not want to clear the ongoing substring for subsequent autocomplete calls
		if (mSkipNextSubstringClear) {
			mSkipNextSubstringClear = false;
			return;
		}
		mLastSubString = string.Empty;
	}
	
	//recall the next command from the cache
	void NextCommandFromCache() {
		if (mCommandCache.Count > 0) {
			InputArea.text = mCommandCache[mCommandCacheIndex];
			mCommandCacheIndex++;
			if (mCommandCacheIndex > mCommandCache.Count - 1) {
				mCommandCacheIndex = 0;
			}
			InputArea.MoveTextEnd(false);
		}
	}

	void PreviousCommandFromCache() {
		if (mCommandCache.Count > 0) {
			// Steps back before reading. Right after a command, when the index is 0, Down wraps to
			// the oldest cached line.
			mCommandCacheIndex--;
			if (mCommandCacheIndex < 0) {
				mCommandCacheIndex = mCommandCache.Count - 1;
			}
			InputArea.text = mCommandCache[mCommandCacheIndex];
			InputArea.MoveTextEnd(false);
		}
	}

	/// <summary>
	/// Replaces the bool parameters with one value and leaves the other arrays alone, so a handler
	/// called by name afterwards reads this value.
	/// </summary>
	public void SetBoolParam(bool param) {
		mBoolParams = new bool[] {param};
	}

	/// <summary>
	/// Float counterpart of SetBoolParam, following the same rule: only the float array is
	/// replaced.
	/// </summary>
	public void SetFloatParam(float param) {
		mFloatParams = new float[] {param};
	}

	/// <summary>
	/// Creates an entity info above each VehicleControler while the flag is on. Turning it off
	/// destroys every FollowingUI object in the scene, not only the ones made here.
	/// </summary>
	public void ShowSectorMapCoordinates()
    {

        if (mBoolParams == null || mBoolParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else {
			CONF_ShowSectorCoordinates = mBoolParams[0];
			Output("<color=#00ff00>show sectormap coordinates = " + CONF_ShowSectorCoordinates.ToString() + "</color>");
		}
		if (CONF_ShowSectorCoordinates) {
			VehicleControler[] allVehicles = FindObjectsOfType<VehicleControler>();
            foreach (VehicleControler curBuggy in allVehicles)
            {
                CreateEntityInfo(curBuggy.transform);
			}
		}
		else {
			FollowingUI[] allEntities = FindObjectsOfType<FollowingUI>();
            // Runs backwards over a snapshot array returned by FindObjectsOfType, so destroying
            // objects does not disturb the indices still to be visited.
            for (int i = allEntities.Length - 1; i >= 0; i--)
            {
                Destroy(allEntities[i].gameObject);
			}
		}
	}

    public void ShowAvgPlayerFrontBack()
    {

        if (mBoolParams == null || mBoolParams.Length < 1)
        {
            Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
        }
        else
        {
            CONF_ShowAveragePlayerFrontBack = mBoolParams[0];
            Output("<color=#00ff00>show average player frontback = " + CONF_ShowAveragePlayerFrontBack.ToString() + "</color>");
        }
            // Runs even when the parameter was missing, reapplying the stored flag to the camera's
            // debug object.
            FollowTargetCamera.instance.AvPlayerPosDebug.SetActive(CONF_ShowAveragePlayerFrontBack);
    }

    public void RelaodLevel()
    {
		// The time scale is reset first because SetTimescale or the playtest GUI may have left it
		// at 0. The active scene is then reloaded by its build index.
		Time.timeScale = 1.0f;
		ScenePreloader.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex, true);
    }

	public void PrintHelp() {
		foreach (var c in Commands) {
			// Lists the commands in their array order, each with its help string.
			Output("* <b><color=#ff00ff>" + c.Command + "</color></b> : " + c.Helpstring);
		}
		Output("<i><color=#ffff00>Use PageUp and PageDown to scroll.</color></i>");
	}

	public void CreateEntityInfo(Transform target)
    {

        GameObject entityInfo = Instantiate<GameObject>(EntityInfoPrefab);
        // Passing false keeps the prefab's local position, rotation and scale relative to the
        // console canvas instead of preserving its world placement.
        entityInfo.transform.SetParent(transform, false);
        entityInfo.GetComponent<FollowingUI>().FollowTarget = target;
    }

	public void CreateAIKeyInfo(Transform target)
    {

        GameObject aiKeyInfo = Instantiate<GameObject>(AiKeyInfoPrefab);
        // Unlike the entity info, this marker is parented directly to the AI's transform, so it
        // moves with it without a follow script.
        aiKeyInfo.transform.SetParent(target, false);
    }

    public void ShowAIKeys()
    {

        if (mBoolParams == null || mBoolParams.Length < 1)
        {
            Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
        }
        else
        {
            CONF_ShowAiKeys = mBoolParams[0];
            Output("<color=#00ff00>show AI target keys = " + CONF_ShowAiKeys.ToString() + "</color>");
        }
        if (CONF_ShowAiKeys)
        {
            AIBase[] allAI = FindObjectsOfType<AIBase>();
            foreach (AIBase ai in allAI)
            {
                CreateAIKeyInfo(ai.transform);
            }
        }
        else
        {
            // Hiding the keys destroys every AITargetIndicator object in the scene, going
            // backwards over the snapshot array.
            AITargetIndicator[] allEntities = FindObjectsOfType<AITargetIndicator>();
            for (int i = allEntities.Length - 1; i >= 0; i--)
            {
                Destroy(allEntities[i].gameObject);
            }
        }
    }

    public void ToggleWrathOfZeus()
    {
        // Deactivating unsubscribes from the spawners, hides the effect and stops the coroutine.
        // Clearing the handle is what marks the cheat as off for the next toggle.
        if (autokillEnemiesCR != null)
        {
            foreach (NPCSpawn c in FindObjectsOfType<NPCSpawn>())
            {
                c.PublicOnSpawnEvent -= OnEnemySpawned;
            }
            if (autokillEnemiesEffect != null)
            {
                autokillEnemiesEffect.SetActive(false);
            }
            StopCoroutine(autokillEnemiesCR);
            autokillEnemiesCR = null;
            Output("<color=#00ff00>Wrath of Zeus cheat deactivated!</color>");
        }
        else
        {
            // Subscribes only to the spawners that exist right now. Enemies are tracked only when
            // one of these spawners reports them after activation.
            foreach (NPCSpawn c in FindObjectsOfType<NPCSpawn>())
            {
                c.PublicOnSpawnEvent += OnEnemySpawned;
            }
            autokillEnemiesCR = StartCoroutine(autokillEnemies());
            if (autokillEnemiesEffect == null)
            {
                // The effect is created once and then reused across toggles. It starts hidden, and
                // the coroutine shows it only at the moment of a kill.
                autokillEnemiesEffect = Instantiate(autokillEnemiesEffectPrefab);
            }

            if (autokillEnemiesEffect != null)
            {
                autokillEnemiesEffect.SetActive(false);
            }

            Output("<color=#00ff00>Wrath of Zeus cheat activated!</color>");
        }
    }

    void OnEnemySpawned(GameObject who)
    {
        // Both components are added even if one of them is missing, so that the indices stay
        // aligned. The coroutine prunes entries with a null component on its next pass.
        autokillEnemiesDmg.Add(who.GetComponent<Damageable>());
        autokillEnemiesAI.Add(who.GetComponent<AIBase>());
    }

    /// <summary>
    /// Runs every 0.5 seconds of scaled time, so a time scale of 0 pauses it. Each pass prunes dead
    /// entries, may kill the enemy that is furthest ahead, then kills any enemy close to its
    /// removal thresholds.
    /// </summary>
    IEnumerator autokillEnemies()
    {
        while (true)
        {
            {   //Remove eventually dead ones
                for (int i = autokillEnemiesDmg.Count - 1; i >= 0; i--)
                {
                    // An entry is removed when either component has been destroyed or its health
                    // has reached 0. Both lists are trimmed at the same index.
                    if (autokillEnemiesDmg[i] == null || autokillEnemiesAI[i] == null || autokillEnemiesDmg[i].Health <= 0)
                    {
                        autokillEnemiesDmg.RemoveAt(i);
                        autokillEnemiesAI.RemoveAt(i);
                    }
                }
            }
            // A kill happens when more than two enemies are tracked, when the combo cooldown is at
            // or below 1.1, or when the combo meter equals 1.
            if (autokillEnemiesDmg.Count > 2 || PlayerInformation.ComboMeterCooldown <= 1.1f || PlayerInformation.ComboMeter == 1)
            {
                Damageable topmostEnemy = null;
                // Starts at -1 so that any enemy with a front/back value of 0 or more can be
                // picked. If every value is negative, nothing is chosen and the check below skips
                // the kill.
                float topmostEnemySectormapY = -1;
                int topmostEnemyIndex = 0;
                for (int i = autokillEnemiesDmg.Count - 1; i >= 0; i--)
                {
                    // Picks the largest CurrentAbsoluteFrontBack. With values 0.3, 0.8 and 0.5,
                    // the enemy at 0.8 dies. Because the loop runs backwards and the comparison is
                    // strict, a tie goes to the highest index.
                    if (autokillEnemiesAI[i].CurrentAbsoluteFrontBack > topmostEnemySectormapY)
                    {
                        topmostEnemy = autokillEnemiesDmg[i];
                        topmostEnemySectormapY = autokillEnemiesAI[i].CurrentAbsoluteFrontBack;
                        topmostEnemyIndex = i;
                    }
                }
                if (topmostEnemySectormapY >= 0)
                {

                    if (autokillEnemiesEffect != null)
                    {
                        autokillEnemiesEffect.SetActive(true);
                        // The single shared effect is moved to the victim and every child particle
                        // system is replayed, inactive ones included.
                        autokillEnemiesEffect.transform.position = topmostEnemy.transform.position;
                        var ps = autokillEnemiesEffect.GetComponentsInChildren<ParticleSystem>(true);
                        for (int i = 0; i < ps.Length; ++i)
                        {
                            ps[i].Play();
                        }
                    }


                    topmostEnemy.Die(Damageable.DamageType.playerOne, true, false);
                    // Removed right away with its partner entry, so the threshold pass below does
                    // not act on this enemy again.
                    autokillEnemiesDmg.RemoveAt(topmostEnemyIndex);
                    autokillEnemiesAI.RemoveAt(topmostEnemyIndex);
                }
            }

            for (int i = autokillEnemiesDmg.Count - 1; i >= 0; i--)
            {
                if (autokillEnemiesDmg[i] != null && autokillEnemiesAI[i] != null && autokillEnemiesDmg[i].Health > 0)
                {
                    // Kills enemies within 0.2 of either removal threshold. For example, with
                    // RemoveThresholdFront at 1.0, any relative value above 0.8 triggers the kill.
                    if (autokillEnemiesAI[i].CurrentRelativeFrontBack > autokillEnemiesAI[i].RemoveThresholdFront - 0.2f || autokillEnemiesAI[i].CurrentRelativeFrontBack < autokillEnemiesAI[i].RemoveThresholdBack + 0.2f)
                    {
                        if (autokillEnemiesEffect != null)
                        {
                            autokillEnemiesEffect.SetActive(true);
                            autokillEnemiesEffect.transform.position = autokillEnemiesDmg[i].transform.position;
                            var ps = autokillEnemiesEffect.GetComponentsInChildren<ParticleSystem>(true);
                            for (int k = 0; k < ps.Length; ++k)
                            {
                                ps[k].Play();
                            }
                        }


                        autokillEnemiesDmg[i].Die(Damageable.DamageType.playerOne, true, false);
                        autokillEnemiesDmg.RemoveAt(i);
                        autokillEnemiesAI.RemoveAt(i);
                    }
                }
            }
            // The effect stays visible during the wait, then is hidden until the next kill.
            yield return new WaitForSeconds(0.5f);
            if (autokillEnemiesEffect != null)
            {
                autokillEnemiesEffect.SetActive(false);
            }
            
        }      
    }

    public void SetTargetFrameRate()
    {

        if (mFloatParams == null || mFloatParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [float]</color>");
		}
		else {
			if (mFloatParams[0] >= 0) {
				// The float is truncated when cast, so 59.9 becomes 59. A value of 0 passes the
				// check.
				Application.targetFrameRate = (int)mFloatParams[0];
				Output("<color=#00ff00>targetFrameRate = " + mFloatParams[0].ToString() + "</color>");	
			}
			else {
				Output("<color=#ff6600>ERROR: targetFrameRate cannot be smaller than 0.</color>");
			}
		}
	}

	public void SetHealth()
    {

        // Requires exactly one float, so "setHealth 50 2" is rejected with the generic error.
        if (mFloatParams != null && mFloatParams.Length == 1)
        {
            float newHealth = mFloatParams[0];
            if (newHealth < 0)
            {
                Output("<color=#ff6600>ERROR: must enter a positive health value, e.g. setHealth 50.</color>");
            }
            else
            {
                if (PlayerInformation.playerOne != null && !PlayerInformation.playerOne.Dead)
                {
                    float oldHealth = PlayerInformation.playerOne.Health;
                    // Lowering goes through Damage with the difference, and raising adds the
                    // difference directly to Health. For example, at 80 health, "setHealth 50"
                    // deals 30 damage and "setHealth 120" adds 40. Players that are null or dead
                    // are skipped.
                    if (oldHealth > newHealth)
                    {
                        PlayerInformation.playerOne.GetComponent<Damageable>().Damage(oldHealth - newHealth, Damageable.DamageType.enemy, false, true, true, true);
                    }
                    else if (oldHealth < newHealth)
                    {
                        PlayerInformation.playerOne.GetComponent<Damageable>().Health += newHealth - oldHealth;
                    }
                }
                if (PlayerInformation.playerTwo != null && !PlayerInformation.playerTwo.Dead)
                {
                    float oldHealth = PlayerInformation.playerTwo.Health;
                    if (oldHealth > newHealth)
                    {
                        PlayerInformation.playerTwo.GetComponent<Damageable>().Damage(oldHealth - newHealth, Damageable.DamageType.enemy, false, true, true, true);
                    }
                    else if (oldHealth < newHealth)
                    {
                        PlayerInformation.playerTwo.GetComponent<Damageable>().Health += newHealth - oldHealth;
                    }
                }
            }
        }
        else
        {
            Output("<color=#ff6600>ERROR: must enter a health value, e.g. setHealth 50.</color>");
        }
    }

	public void StartAnalyticsLogging_Time()
    {

        float sampleInterval = -1;

		if (mFloatParams != null && mFloatParams.Length == 1)	{
			sampleInterval = mFloatParams[0];
		}
		if (!AnalyticsLogger.IsLogging()) {
			// An interval that is missing, 0 or negative falls back to sampling every 0.5 seconds.
			if (sampleInterval > 0) {		
				GenericSingletonBehaviour<AnalyticsLogger>.Instance.StartLoggingTimeBased(sampleInterval);
			}
			else {
				GenericSingletonBehaviour<AnalyticsLogger>.Instance.StartLoggingTimeBased(0.5f);
			}
			Output("<color=#00ff00>Time based logging started.</color>");
		}
		else {
			Output("<color=#ff6600>Logging already started.</color>");
		}
	}

	public void StartAnalyticsLogging_Progress()
    {

        float sampleInterval = -1;

		if (mFloatParams != null && mFloatParams.Length == 1)	{
			sampleInterval = mFloatParams[0];
		}
		if (!AnalyticsLogger.IsLogging()) {
			if (sampleInterval > 0) {		
				GenericSingletonBehaviour<AnalyticsLogger>.Instance.StartLoggingProgressBased(sampleInterval);
			}
			else {
				// Without a positive interval, the logger's parameterless overload is used instead
				// of a value chosen here.
				GenericSingletonBehaviour<AnalyticsLogger>.Instance.StartLoggingProgressBased();
			}
			Output("<color=#00ff00>Progress based logging started.</color>");
		}
		else {
			Output("<color=#ff6600>Logging already started.</color>");	
		}
	}

	public void StopAnalyticsLogging()
    {

        if (AnalyticsLogger.IsLogging())
        {
            // The string "stopped" is passed to StopLogging when a session is running.
            GenericSingletonBehaviour<AnalyticsLogger>.Instance.StopLogging("stopped");
        }
        else
        {
            Output("<color=#ff6600>No logging started, yet.</color>");
        }
    }

	public void ShowVersionDate() {
		Output("<color=#ff66ff>"+ RewiredBootstrapper.GetBuildDate() +"</color>");
	}

    public void ActivatePowerUp()
    {

        // The first word after the command picks the power-up type; any other words are ignored.
        if (mStringParams == null || mStringParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [string]</color>");
		}
		else {
			PowerUp.PowerUpParameters powerupParams = new PowerUp.PowerUpParameters();
			// Each power-up added this way gets a lifetime of 10.
			powerupParams.Lifetime = 10;
			switch (mStringParams[0])
			{
				case "dd":
					powerupParams.PUType = PowerUp.PowerUpType.DoubleDamage;
					break;
				case "split":
					powerupParams.PUType = PowerUp.PowerUpType.SplitFire;
					break;
				case "sticky":
					powerupParams.PUType = PowerUp.PowerUpType.StickyBullets;
					break;
				case "invul":
					powerupParams.PUType = PowerUp.PowerUpType.Invulnerable;
					break;
				case "love":
					powerupParams.PUType = PowerUp.PowerUpType.LoveRay;
					break;
				case "rapid":
					powerupParams.PUType = PowerUp.PowerUpType.RapidFire;
					break;
				default:
					Output("<color=#ff6600>Parameter unknown. Valid parameters: 'dd' 'split' 'sticky' 'invul' 'love' 'rapid'</color>");
					return;
			}

			// The power-up is added as a new component on player one only.
			PowerUp p = PlayerInformation.playerOne.gameObject.AddComponent<PowerUp>();
			p.Params = powerupParams;
		}
	}
    
	//Sets Gametime to the specified Value
    public void SetTimescale()
    {

        if (mFloatParams == null || mFloatParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [float]</color>");
		}
		else {
			// A value of 0 is allowed and freezes scaled time. RelaodLevel and closing the
			// playtest GUI both reset the scale to 1.
			if (mFloatParams[0] >= 0) {
				Time.timeScale = mFloatParams[0];
				Output("<color=#00ff00>timescale = " + mFloatParams[0].ToString() + "</color>");	
			}
			else {
				Output("<color=#ff6600>ERROR: timescale cannot be smaller than 0.</color>");
			}
		}
	}

    //This function is used to add gold during playtesting! 
    public void AddGold()
    {

        // Requires exactly one number. The amount is truncated to an int, so "addGold 100.9" adds
        // 100, and a negative amount subtracts. Only inventory 0 is changed.
        if (mFloatParams != null && mFloatParams.Length == 1)
        {
            if (ProfileDataManager.Instance != null)
            {
                // Depending on this ProfileDataManager flag, the new total is formed with
                // ObscureInt and its ObscureValue is passed to MutateMoney. Otherwise a plain int
                // sum is passed.
                if (ProfileDataManager.Instance.GetObfuscatedFlag())
                {
                    ObscureInt curMoney = (ObscureInt)ShopData.Inventories(0).Money;
                    curMoney += (int)mFloatParams[0];
                    ShopData.Inventories(0).MutateMoney(curMoney.ObscureValue);
                }
                else
                {
                    ShopData.Inventories(0).MutateMoney(ShopData.Inventories(0).Money + (int)mFloatParams[0]);
                }
            }

            Output("Added " + (int)mFloatParams[0] + " to player 1 gold.");
        }
    }

	public void Teleport() {
		// Named targets come from the string parameters: "spawn" or "start" picks the start
		// checkpoint, and "end" the end checkpoint. Only the first matching checkpoint found is
		// used.
		if (mStringParams != null && mStringParams.Length == 1) {
			if (mStringParams[0] == "spawn" || mStringParams[0] == "start") {
				Checkpoint[] checkpoints = FindObjectsOfType<Checkpoint>();
				for (int i=0;i<checkpoints.Length;++i) {
					if (checkpoints[i].IsStart) {
						if (PlayerInformation.PlayerOneAlive) {
                            // Players are placed 3 units above the checkpoint, so they drop onto
                            // it rather than overlapping its geometry.
                            PlayerInformation.playerOne.transform.position = checkpoints[i].transform.position + Vector3.up * 3f;
                            
						}
						if (PlayerInformation.PlayerTwoAlive) {
                            PlayerInformation.playerTwo.transform.position = checkpoints[i].transform.position + Vector3.up * 3f;
						}
						Output("Teleported to start checkpoint.");
						break;
					}
				}
			}
			if (mStringParams[0] == "end") {
				Checkpoint[] checkpoints = FindObjectsOfType<Checkpoint>();
				for (int i = 0; i < checkpoints.Length; ++i) {
					if (checkpoints[i].IsEnd) {
						if (PlayerInformation.PlayerOneAlive) {
                            // At the end checkpoint, players are also moved 15 units along its
                            // forward direction.
                            PlayerInformation.playerOne.transform.position = checkpoints[i].transform.position + Vector3.up * 3f + checkpoints[i].transform.forward * 15f;
                            
						}
						if (PlayerInformation.PlayerTwoAlive) {
                            PlayerInformation.playerTwo.transform.position = checkpoints[i].transform.position + Vector3.up * 3f + checkpoints[i].transform.forward * 15f;
						}
						Output("Teleported to end checkpoint.");
						break;
					}
				}
			}
		}
		// A numeric word is also a string parameter, which matches none of the names above, so
		// "teleport 0.4" reaches only this path. Negative numbers are ignored.
		if (mFloatParams != null && mFloatParams.Length == 1 && mFloatParams[0] >= 0f) {
			if (PlayerInformation.PlayerOneAlive) {

				// Uses sectormap x 0.5 and the given y, then keeps each player's current height.
				// Each player's position is converted separately.
				Vector3 worldPos = Sectormap.instance.SectormapToWorld(new Vector2(0.5f, mFloatParams[0]));

				worldPos.y = PlayerInformation.playerOne.transform.position.y;
				PlayerInformation.playerOne.transform.position = worldPos;
			}
            if (PlayerInformation.PlayerTwoAlive)
            {
                Vector3 worldPos = Sectormap.instance.SectormapToWorld(new Vector2(0.5f, mFloatParams[0]));
                worldPos.y = PlayerInformation.playerTwo.transform.position.y;
                PlayerInformation.playerTwo.transform.position = worldPos;
			}
			Output("Teleported to sectormap position " + new Vector2(0.5f, mFloatParams[0]));
		}
	}

	public void ShowColliders() {
		// Requires exactly one bool. True adds the CV_Camera component to the main camera, and
		// false destroys it.
		if (mBoolParams != null && mBoolParams.Length == 1) {
			if (mBoolParams[0]) {
				//enable cv_camera script
				CV_Camera cam = Camera.main.gameObject.GetComponent<CV_Camera>();
				if (cam != null) {
					Output("Colliderview already installed");
				}
				else {
					cam = Camera.main.gameObject.AddComponent<CV_Camera>();
					// Cleared with the NoGUI flag right after it is added.
					cam.Clear(CV_Camera.Flags.NoGUI);
				}
			}
			else {
				//disable cv_camera script
				CV_Camera cam = Camera.main.gameObject.GetComponent<CV_Camera>();
				if (cam == null) {
					Output("Can't remove Colliderview, it is not installed");
				}
				else {
					Destroy(cam);
				}

			}
		}
	}

	/// <summary>
	/// Each Equip wrapper passes a prefab name stem and a mount to EquipWeapon. An empty mount
	/// marks a primary weapon, which is equipped on "GunMount".
	/// </summary>
	public void EquipBullettime()
    {
        EquipWeapon("Bullettime", "TopMount");
    }
	public void EquipDroneyard()
    {
        EquipWeapon("Droneyard", "TopMount");
    }
	public void EquipStickyLauncher() {
        EquipWeapon("StickyBombLauncher", "FrontMount");
    }
	public void EquipTeslasecondary()
    {
        EquipWeapon("TeslaSecondary", "RearMount");
    }
	public void EquipSpittingMary()
    {
        EquipWeapon("Gun", "");
    }
	public void EquipSawGun()
    {
        EquipWeapon("SawGun", "");
    }
	public void EquipVulcanCannon()
    {
        EquipWeapon("VulcanCannon", "");
    }
	public void EquipBlunderbuss()
    {
        EquipWeapon("Blunderbuss", "");
    }
	public void EquipRailgun()
    {
        EquipWeapon("Railgun", "");
    }
	public void EquipTeslagun()
    {
        EquipWeapon("Teslagun", "");
    }
	public void EquipMasterBlaster()
    {
        EquipWeapon("MasterBlaster", "");
    }
	public void EquipMissleLauncher()
    {
        EquipWeapon("MissleLauncher", "");
    }
	public void EquipFlameThrower()
    {
        EquipWeapon("FlameThrower", "");
    }
	public void EquipScrapCanon()
    {
        EquipWeapon("ScrapCanon", "");
    }
	public void EquipMortar()
    {
        EquipWeapon("Mortar", "");
    }
	public void EquipRam()
    {
        EquipWeapon("Ram", "FrontMount");
    }
	public void EquipSideRam()
    {
        EquipWeapon("SideRams", "BottomMount");
    }
	public void EquipGrinder()
    {
        EquipWeapon("Grinder", "FrontMount");
    }
	public void EquipSideGrinder()
    {
        EquipWeapon("SideGrinder", "BottomMount");
    }
	public void EquipHook()
    {
        EquipWeapon("GrapplingHookGun", "FrontMount");
    }
	public void EquipDrainer()
    {
        EquipWeapon("DrainerHookGun", "FrontMount");
    }
	public void EquipShield1()
    {
        EquipWeapon("Shield", "TopMount");
    }
	public void EquipRepair1()
    {
        EquipWeapon("RepairKit", "RearMount");
    }
	public void EquipMagnet()
    {
        EquipWeapon("Magnet", "TopMount");
    }
	public void EquipUnderbodyExplosives()
    {
        EquipWeapon("UnderbodyExplosives", "BottomMount");
    }
	public void EquipBlastWave()
    {
        EquipWeapon("BlastWave", "BottomMount");
    }
	public void EquipRearExplosives()
    {
        EquipWeapon("RearExplosives", "RearMount");
    }
	public void EquipBoost()
    {
        EquipWeapon("Boost", "RearMount");
    }
	public void EquipAirBot()
    {
        EquipWeapon("AirIntake", "BottomMount");
    }
	public void EquipAirFront()
    {
        EquipWeapon("AirIntakeFront", "FrontMount");
    }
	public void EquipGliderTop()
    {
        EquipWeapon("GliderWings", "TopMount");
    }
	public void EquipGliderBottom()
    {
        EquipWeapon("GliderWings", "BottomMount");
    }
	public void EquipCollector()
	{
		EquipWeapon("ScrapCollector", "FrontMount");
	}
	public void EquipTankTop()
    {
        EquipWeapon("TopTanks", "TopMount");
    }
	public void EquipTankRear()
    {
        EquipWeapon("RearTanks", "RearMount");
    }
	public void EquipTankSide()
    {
        EquipWeapon("SideTanks", "BottomMount");
    }

	public void EquipArmorTop()
    {
        EquipWeapon("TopArmor", "TopMount");
    }
	public void EquipArmorRear()
    {
        EquipWeapon("RearArmor", "RearMount");
    }
	public void EquipArmor()
    {
        // The first float is the armor level. When a second float is given, a value below 1
        // targets player one and anything else targets player two; without it, every living player
        // is equipped.
        if (mFloatParams != null && mFloatParams.Length > 0)
        {
            int width = (int)mFloatParams[0];
            if (mFloatParams.Length > 1)
			{
				if(mFloatParams[1] < 1 && PlayerInformation.PlayerOneAlive)
				{
					PlayerInformation.playerOne.GetComponent<BuggyArmorControl>().SetArmor(width);
					// The buggy level is one below the armor level, so "equipArmor 2" sets buggy
					// level 1.
					PlayerInformation.playerOne.GetComponentInParent<PlayerInformation>().SetBuggyLevel(width -1);
					Output("<color=#00ff00>Armor lvl" + width + " equipped on player one!</color>");
				}
				else if(PlayerInformation.PlayerTwoAlive)
				{
					PlayerInformation.playerTwo.GetComponent<BuggyArmorControl>().SetArmor(width);
					PlayerInformation.playerTwo.GetComponentInParent<PlayerInformation>().SetBuggyLevel(width - 1);
					Output("<color=#00ff00>Armor lvl" + width + " equipped on player two!</color>");
                    	}
				else
				{
					Output("<color=#ff6600>ERROR: there is no second player</color>");
				}
			}
            else
            {
                if (PlayerInformation.PlayerOneAlive)
                {
                    PlayerInformation.playerOne.GetComponent<BuggyArmorControl>().SetArmor(width);
                    PlayerInformation.playerOne.GetComponentInParent<PlayerInformation>().SetBuggyLevel(width - 1);
                }
                if (PlayerInformation.PlayerTwoAlive)
                {
                    PlayerInformation.playerTwo.GetComponent<BuggyArmorControl>().SetArmor(width);
                    PlayerInformation.playerTwo.GetComponentInParent<PlayerInformation>().SetBuggyLevel(width - 1);
                }
                Output("<color=#00ff00>Armor lvl" + width + " equipped!</color>");
            }
        }
        else
        {
            Output("<color=#ff6600>ERROR: missing first parameter 'level' (int)!</color>");
        }
	}

    void EquipWeapon(string weapon, string mount = "")
    {

        Sprite icon = null;
        // The icon is looked up in the slot list for the given mount. Names are matched with
        // Contains for side mounts and StartsWith for primaries. The loop does not stop early, so
        // the last matching entry decides the icon.
        if (weaponDatabase != null)
        {
            switch (mount)
            {
                case ("FrontMount"):
                    for (int i = 0; i < weaponDatabase.FrontSlot.Length; i++)
                    {
                        if (weaponDatabase.FrontSlot[i].LevelPrefabs[0].name.Contains(weapon))
                        {
                            icon = weaponDatabase.FrontSlot[i].SidegradeIcon;
                        }
                    }
                    break;
                case ("RearMount"):
                    for (int i = 0; i < weaponDatabase.RearSlot.Length; i++)
                    {
                        if (weaponDatabase.RearSlot[i].LevelPrefabs[0].name.Contains(weapon))
                        {
                            icon = weaponDatabase.RearSlot[i].SidegradeIcon;
                        }
                    }
                    break;
                case ("TopMount"):
                    for (int i = 0; i < weaponDatabase.TopSlot.Length; i++)
                    {
                        if (weaponDatabase.TopSlot[i].LevelPrefabs[0].name.Contains(weapon))
                        {
                            icon = weaponDatabase.TopSlot[i].SidegradeIcon;
                        }
                    }
                    break;
                case ("BottomMount"):
                    for (int i = 0; i < weaponDatabase.BottomSlot.Length; i++)
                    {
                        if (weaponDatabase.BottomSlot[i].LevelPrefabs[0].name.Contains(weapon))
                        {
                            icon = weaponDatabase.BottomSlot[i].SidegradeIcon;
                        }
                    }
                    break;
                default:    //Primary weapons
                    for (int i = 0; i < weaponDatabase.PrimaryWeapons.Length; i++)
                    {
                        if (weaponDatabase.PrimaryWeapons[i].LevelPrefabs[0].name.StartsWith(weapon))
                        {
                            icon = weaponDatabase.PrimaryWeapons[i].SidegradeIcon;
                        }
                    }
                    break;
            }
        }

        // The level defaults to 1 and is capped at 3 with a warning. The cast truncates, so 2.9
        // becomes 2.
        int level = 1;
        if (mFloatParams != null && mFloatParams.Length > 0)
        {
            level = (int)mFloatParams[0];

            if (level > 3)
            {
                Output("<color=#ffff00> level > max level! Equipping with maximum level...</color>");
                level = 3;
            }
        }

        //Format the lookup string and ignore lower/upper case
        string name = weapon.ToLower() + "_lvl" + level;
        // The dictionary indexer throws if the key is missing. For example, "Gun" at level 2 looks
        // up "gun_lvl2", which must match a lowercased prefab name.
        GameObject currentObject = buggyAddonPrefabsDict[name];
        
		// The second float picks the player the same way as in EquipArmor: below 1 means player
		// one, anything else player two.
		if (mFloatParams != null && mFloatParams.Length > 1) {
			
			if(mFloatParams[1] < 1 && PlayerInformation.PlayerOneAlive)
			{
				if (mount == "")
				{
					PlayerInformation.playerOne.GetComponent<VehicleControler>().EquipWeapon(currentObject, "GunMount", icon, level);
				}
				else
				{
					PlayerInformation.playerOne.GetComponent<VehicleControler>().EquipWeapon(currentObject, mount, icon, level);
				}
				Output("<color=#00ff00>" + weapon + " equipped on player one!</color>");
			}
			else if(PlayerInformation.PlayerTwoAlive)
			{
				if (mount == "")
				{
					PlayerInformation.playerTwo.GetComponent<VehicleControler>().EquipWeapon(currentObject, "GunMount", icon, level);
				}
				else
				{
					PlayerInformation.playerTwo.GetComponent<VehicleControler>().EquipWeapon(currentObject, mount, icon, level);
				}
				Output("<color=#00ff00>" + weapon + " equipped on player two!</color>");
			}
			else
			{
				Output("<color=#ff6600>ERROR: there is no second player</color>");
			}
		}
		else {
			if (PlayerInformation.PlayerOneAlive)
            {
                if (mount == "")
                {
                    PlayerInformation.playerOne.GetComponent<VehicleControler>().EquipWeapon(currentObject, "GunMount", icon, level);
                }
                else
                {
                    PlayerInformation.playerOne.GetComponent<VehicleControler>().EquipWeapon(currentObject, mount, icon, level);
                }
            }
            if (PlayerInformation.PlayerTwoAlive)
            {
                if (mount == "")
                {
                    PlayerInformation.playerTwo.GetComponent<VehicleControler>().EquipWeapon(currentObject, "GunMount", icon, level);
                }
                else
                {
                    PlayerInformation.playerTwo.GetComponent<VehicleControler>().EquipWeapon(currentObject, mount, icon, level);
                }
            }
            Output("<color=#00ff00>" + weapon + " equipped!</color>");
		}

	}

	public void UnlockAllLevels() {
		// Level indices 0 through 32 are set to bronze in both the local and the global progress,
		// and the profile is saved on every pass.
		for (int i=0;i<33;++i) {
			ProgressData.SetLevelState(i,LevelCompleteRank.bronze);
			ProgressData.SetLevelStateGlobal(i,LevelCompleteRank.bronze);
			GenericSingletonBehaviour<ProfileDataManager>.Instance.SaveGlobalProfileData();
		}
		Output("<color=#00ff00>The world is yours!</color>");
	}

	public void Suicide() {
		int player = 0;
		// The player index is accepted only from 0 to 1 and then truncated, so 0.7 picks player
		// one. A missing or out-of-range value also picks player one.
		if (mFloatParams != null && mFloatParams.Length > 0 && mFloatParams[0] <= 1 && mFloatParams[0] >= 0) {
			player = (int)mFloatParams[0];
		}
        if (player == 0 && PlayerInformation.PlayerOneAlive)
        {
            // Health is set to 0 before Die is called, with damage type unknown.
            PlayerInformation.playerOne.Health = 0;
            PlayerInformation.playerOne.gameObject.GetComponent<Damageable>().Die(Damageable.DamageType.unknown, true, false);
        }
        else if (player == 1 && PlayerInformation.PlayerTwoAlive)
        {
            PlayerInformation.playerTwo.Health = 0;
            PlayerInformation.playerTwo.gameObject.GetComponent<Damageable>().Die(Damageable.DamageType.unknown, true, false);
        }
	}

	public void Godmode() {
        
        if (mBoolParams == null || mBoolParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else {
            if (PlayerInformation.playerOne != null)
            {
                // The Damageable may sit on a child object, so it is found with
                // GetComponentInChildren.
                PlayerInformation.playerOne.GetComponentInChildren<Damageable>().SetInvincible(mBoolParams[0]);
            }
            if (PlayerInformation.playerTwo != null)
            {
                PlayerInformation.playerTwo.GetComponentInChildren<Damageable>().SetInvincible(mBoolParams[0]);
            }
			Output("<color=#00ff00>godmode = " + mBoolParams[0] + "</color>");
		}
	}

	public void UnlimitedPressure() {
		if (mBoolParams == null || mBoolParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else {
            if (PlayerInformation.playerOne != null)
            {
                // Inverted on purpose: "unlimitedPressure true" turns off the engine's pressure
                // use.
                PlayerInformation.playerOne.EngineConsumesPressure = !mBoolParams[0];
            }
            if (PlayerInformation.playerTwo != null)
            {
                PlayerInformation.playerTwo.EngineConsumesPressure = !mBoolParams[0];
            }
			Output("<color=#00ff00>unlimited pressure = " + mBoolParams[0] + "</color>");
		}
	}

	public void ActivatePostEffects() {
		if (mBoolParams == null || mBoolParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else {
			// Affects only the post effects present in the scene right now; ones created later
			// keep their own state.
			UnityStandardAssets.ImageEffects.PostEffectsBase[] postEffects = FindObjectsOfType<UnityStandardAssets.ImageEffects.PostEffectsBase>();
			for (int i=0;i<postEffects.Length;++i) {
				postEffects[i].enabled = mBoolParams[0];
			}
			Output("<color=#00ff00>image post effects = " + mBoolParams[0] + "</color>");
		}
	}

    /// <summary>
    /// Each power-up command spawns its prefab 2 units ahead of the frontmost player, with no
    /// rotation.
    /// </summary>
    public void InvulPowerup()
    {

        Output("<color=#00ff00>Invlnerability!</color>");
        GameObject powerup = PowerupInvulnerability;
        Transform spawnTrans = PlayerInformation.GetFrontmostPlayer(true).transform;
        Instantiate(powerup, spawnTrans.position + (spawnTrans.forward * 2), Quaternion.identity);
    }

    public void LovePowerup()
    {

        Output("<color=#00ff00>LOVE!</color>");
        GameObject powerup = PowerupLove;
        Transform spawnTrans = PlayerInformation.GetFrontmostPlayer(true).transform;
        Instantiate(powerup, spawnTrans.position + (spawnTrans.forward * 2), Quaternion.identity);
    }

    public void DDPowerup()
    {

        Output("<color=#00ff00>DOUBLE DAMAGE!</color>");
        GameObject powerup = PowerupDoubleDamage;
        Transform spawnTrans = PlayerInformation.GetFrontmostPlayer(true).transform;
        Instantiate(powerup, spawnTrans.position + (spawnTrans.forward * 2), Quaternion.identity);
    }

    public void SplitPowerup()
    {

        Output("<color=#00ff00>SPLIT SHOT!</color>");
        GameObject powerup = PowerupSplit;
        Transform spawnTrans = PlayerInformation.GetFrontmostPlayer(true).transform;
        Instantiate(powerup, spawnTrans.position + (spawnTrans.forward * 2), Quaternion.identity);
    }

    public void StickyPowerup()
    {

        Output("<color=#00ff00>STICKY SHOT!</color>");
        GameObject powerup = PowerupSticky;
        Transform spawnTrans = PlayerInformation.GetFrontmostPlayer(true).transform;
        Instantiate(powerup, spawnTrans.position + (spawnTrans.forward * 2), Quaternion.identity);
    }

    public void RapidPowerup()
    {

        Output("<color=#00ff00>RAPID FIRE!</color>");
        GameObject powerup = PowerupRapidFire;
        Transform spawnTrans = PlayerInformation.GetFrontmostPlayer(true).transform;
        Instantiate(powerup, spawnTrans.position + (spawnTrans.forward * 2), Quaternion.identity);
    }

	public void SetAimingCursor() {
		if (mBoolParams == null || mBoolParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else {
            if (PlayerInformation.playerOne)
            {
                PlayerTurret turret = PlayerInformation.playerOne.gameObject.GetComponentInChildren<PlayerTurret>();
                if (turret != null)
                {
                    // True turns stick-relative aiming off and shows the cursor through
                    // KeyTipManager, which gets the same flag for both of its arguments.
                    turret.SetStickRelativeAiming(!mBoolParams[0]);
                }
                KeyTipManager.SetCursorState(mBoolParams[0], mBoolParams[0]);
                Output("<color=#00ff00>aiming active = " + mBoolParams[0] + "</color>");
            }
            else
            {
                Output("<color=#ff6600>ERROR: Player one is Null. </color>");
            }
		}
	}

	public void LoadScene() {
		if ((mFloatParams == null || mFloatParams.Length < 1) && (mStringParams == null || mStringParams.Length < 1)) {
			Output("<color=#ff6600>ERROR: missing paramerer [int] or [string]</color>");
		}
		else {
			// Every number is also a string parameter, so the index path takes precedence. The
			// name path runs only when no word parses as a float. Valid indices go from 0 to the
			// scene count minus 1.
			if (mFloatParams != null && mFloatParams.Length > 0) {
				int requestedScene = (int)mFloatParams[0];
				if (requestedScene > UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings - 1 || requestedScene < 0) {
					Output("<color=#ff6600>ERROR: scene index out of bounds</color>");
				}
				else {
					ScenePreloader.LoadScene(requestedScene, true);
				}
			}
			else if (mStringParams != null && mStringParams.Length > 0) {
				string requestedScene = mStringParams[0];
				if (SceneExists(requestedScene)) {
					ScenePreloader.LoadScene(requestedScene, true);
				}
				else {
					Output("<color=#ff6600>ERROR: scene " + requestedScene + " does not exist</color>");
				}
			}
		}
	}

	bool SceneExists(string name) {
		return true;
	}

	public void SetGUIScale() {
		if (mFloatParams == null || mFloatParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [float]</color>");
		}
		else {
			SetGUIScale(mFloatParams[0]);
			Output("<color=#00ff00>GUI scale = " + mFloatParams[0] + "</color>");
		}
	}

	public void SetGUIScale(float factor) {
		CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
		// Dividing shrinks the reference size as the factor grows. For example, a factor of 2
		// gives 960 by 540.
		canvasScaler.referenceResolution = new Vector2(cReferenceResolutionWidth, cReferenceResolutionHeight) / factor;
	}

    public void SetGUIPadding()
    {
        if (mFloatParams == null || mFloatParams.Length < 1)
        {
            Output("<color=#ff6600>ERROR: missing paramerer [float]</color>");
        }
        else
        {
            SetGUIPadding(mFloatParams[0]);
            Output("<color=#00ff00>GUI padding = " + mFloatParams[0] + "</color>");
        }
    }

    public void SetGUIPadding(float padding)
    {
        // Only the first UIPadding among the children is changed. Nothing happens if there is
        // none.
        UIPadding paddings = GetComponentInChildren<UIPadding>();
        if(paddings != null)
        {
            paddings.SetPadding(padding);
        }
    }

	public void SetGUIVisibility() {
		if (mBoolParams == null || mBoolParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else {
			// Uses playerID -1, so both players' GUIs are affected.
			ShowPlayerGameUI(mBoolParams[0]);
			Output("<color=#00ff00>GUI visible = " + mBoolParams[0] + "</color>");
		}
	}

	public void AddControllerShake()
    {

        if (mFloatParams == null || mFloatParams.Length < 1)
        {
            Output("<color=#ff6600>ERROR: missing paramerer [float]</color>");
        }
        else
        {
            float leftMotorIntensity = mFloatParams[0];
            float decay = 0.5f;
            // An example: "addControllerShake 0.8 1 2" shakes player two's controller at 0.8
            // intensity with a decay of 2.
            int player = -1;

            // The parameters are intensity, then the optional player (below 0 means both, 0 is
            // player one, anything else is player two), then the optional decay, which defaults to
            // 0.5 and is the shake's duration; the intensity drives both motors.
            if (mFloatParams.Length > 1)
            {
                player = (int)mFloatParams[1];
            }
            if (mFloatParams.Length > 2)
            {
                decay = mFloatParams[2];
            }

            if (player < 0)
            {
                PressureInputManager.ShakeController(0, decay, leftMotorIntensity, leftMotorIntensity);
                PressureInputManager.ShakeController(1, decay, leftMotorIntensity, leftMotorIntensity);
            }
            else if (player == 0)
            {
                PressureInputManager.ShakeController(0, decay, leftMotorIntensity, leftMotorIntensity);
            }
            else
            {
                PressureInputManager.ShakeController(1, decay, leftMotorIntensity, leftMotorIntensity);
            }
        }
    }

    public void ClearOutput()
    {
        // Clears only the output text. The command cache and the autocomplete state are kept.
        OutputArea.text = string.Empty;
    }

	public void QuitGame()
    {

        // The static quit flag is set before Application.Quit is requested.
        GameManager.applicationQuit = true;
        Application.Quit();
    }

    public void ShowPlayerGameUI(bool visible, int playerID = -1)
    {

        // With -1, both GUIs are handled. Showing applies only to living players, while hiding
        // applies regardless of their state. A specific ID sets visibility directly, without the
        // alive check or the reset branch.
        if (playerID < 0)
        {
            if (!visible || PlayerInformation.PlayerOneAlive)
            {
                if (PlayerInfoGUI.playerOne != null)
                {
                    // SetVisible is called with false only when the state actually changes.
                    if (PlayerInfoGUI.playerOne.IsVisible() != visible)
                    {
                        PlayerInfoGUI.playerOne.SetVisible(visible, false);
                    }
                    else if (!visible)
                    {
                        //reset to GUI state Notify so made sure that it SetVisible will be executed
                        PlayerInfoGUI.playerOne.SetVisible(visible, true);
                    }
                }
            }
            if (!visible || PlayerInformation.PlayerTwoAlive)
            {
                if (PlayerInfoGUI.playerTwo != null)
                {
                    if (PlayerInfoGUI.playerTwo.IsVisible() != visible)
                    {
                        PlayerInfoGUI.playerTwo.SetVisible(visible, false);
                    }
                    else if (!visible)
                    {
                        //reset to GUI state Notify so made sure that it SetVisible will be executed
                        PlayerInfoGUI.playerTwo.SetVisible(visible, true);
                    }
                }
            }
        }
        else if (playerID == 0 && PlayerInfoGUI.playerOne != null)
        {
            PlayerInfoGUI.playerOne.SetVisible(visible, false);
        }
        else if (playerID == 1 && PlayerInfoGUI.playerTwo != null)
        {
            PlayerInfoGUI.playerTwo.SetVisible(visible, false);
        }
    }

	public void ShowScoreUI(bool visible)
    {

        ScoreGUI.SetActive(visible);
    }

	public IEnumerator FadeToBlack(float speed = 1.0f)
    {

        // Must be run with StartCoroutine. The image is activated and stays active and black
        // afterwards.
        FadeToBlackImage.gameObject.SetActive(true);
		float t = 0;

		Color transparentBlack = new Color(0, 0, 0, 0);
		while (t < 1)
        {
            FadeToBlackImage.color = Color.Lerp(transparentBlack, Color.black, t);
			// Time.deltaTime is scaled, so with a time scale of 0 the fade never advances. At
			// speed 1 it takes about one second, and at speed 2 about half a second.
			t += Time.deltaTime * speed;
			yield return null;
		}
        // Sets the color to exact black, because the last lerp step can stop just short of it.
        FadeToBlackImage.color = Color.black;
        yield return null;
    }

    public void SetMusicVolume()
    {

        if (mFloatParams == null || mFloatParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [float]</color>");
            return;
		}
        if (MusicManager.instance != null) {
            MusicManager.instance.SetMusicVolume(mFloatParams[0]);
            // The value is passed to the music manager unchanged and reported in dB.
            Output("<color=#00ff00>Music volume = " + mFloatParams[0] + " dB</color>");
		} else {
			Output("<color=#ff6600>ERROR: no MusicManager found in scene.");
		}
    }
	
	/// <summary>
	/// Private, but still reachable from the console because SendMessage finds methods by name
	/// regardless of access.
	/// </summary>
	void DropInCommand() {
        if (PlayerInformation.playerTwo == null)
        {
            DropInPlayer();
            Output("<color=#00ff00>Player two added!</color>");
        }
        else
        {
            Output("<color=#ff6600>There are already two players!</color>");
        }
	}

    public void DropInPlayer(Rewired.Controller controllerUsed = null)
    {

        if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.single)
        {
            GameObject playerTwoVehicle = null;

            // A second buggy is spawned only in single mode, with no player two yet and player one
            // alive. It starts at player one's position and rotation.
            if (PlayerInformation.playerTwo == null && PlayerInformation.PlayerOneAlive)
            {
                playerTwoVehicle = Instantiate(PlayerSpawn.sWeaponDB.PlayerBuggy,
                                  PlayerInformation.playerOne.transform.position,
                                  PlayerInformation.playerOne.transform.rotation) as GameObject;
                ShowPlayerGameUI(true, 1);
            }

            if (playerTwoVehicle != null)
            {
                PlayerInformation.playerTwo = playerTwoVehicle.GetComponent<PlayerInformation>();
                // Player two must be initialized and assigned before EquipVehicle and the input
                // setup below use index 1.
                PlayerInformation.playerTwo.Init(PlayerInformation.PlayerNumber.two);

                //Updating
                PlayerSpawn.EquipVehicle(1, playerTwoVehicle, 0);

                //Impulse of p1 vehicle
                Vector3 cor = PlayerInformation.playerOne.gameObject.GetComponent<Rigidbody>().velocity;
                // The new buggy gets player one's velocity plus 20 units along player one's
                // forward direction, so it does not start at rest beside a moving car.
                cor += PlayerInformation.playerOne.transform.forward * 20;
                playerTwoVehicle.GetComponent<Rigidbody>().velocity = cor;

                playerTwoVehicle.GetComponent<PlayerInputAbsWithReverse>().PlayerID = 1;
                playerTwoVehicle.GetComponentInChildren<PlayerTurret>().PlayerID = 1;

                // The mode switches to multi only after a buggy was actually created, so a failed
                // drop-in leaves single mode in place.
                PlayerSpawn.Mode = PlayerSpawn.PlayerMode.multi;

                PressureInputManager.PlayerTwoDropIn(controllerUsed);

                VehicleRubberband.EaseInRubberbandForces();

                //Set shopdata for player two same as player one
                ProfileDataManager.Instance.OverwriteShopData(1, ProfileDataManager.Instance.GetShopData(0));

                ProfileDataManager.Instance.SetProfileDropIn(true);
            }
        }
    }

	public void DropOutPlayer() {	
		if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi) {
            // Input is released for player two even if its buggy is already gone. The mode then
            // returns to single in either case.
            PressureInputManager.PlayerTwoDropOut();
            if (PlayerInformation.playerTwo != null) {
                Destroy(PlayerInformation.playerTwo.gameObject);

                ShowPlayerGameUI(false, 1);
            }

			PlayerSpawn.Mode = PlayerSpawn.PlayerMode.single;
		}
	}

	void ShowPhysicsMonitor()
    {
		    if (mBoolParams == null || mBoolParams.Length < 1)
            {
			    Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else
            {
                    // Activates or deactivates the monitor object with the given bool.
                    PhysicsMonitor.SetActive(mBoolParams[0]);
                    }
	}

    void ShowSpawnMonitor()
    {

        if (mBoolParams == null || mBoolParams.Length < 1)
        {
            Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
        }
        else
        {
            SpawnMonitor.SetActive(mBoolParams[0]);
        }
    }

	public void SetCameraVelocityForBullets() {
		if (mBoolParams == null || mBoolParams.Length < 1) {
			Output("<color=#ff6600>ERROR: missing paramerer [bool]</color>");
		}
		else {
			// Sets a static camera setting, so it stays in effect across scenes until it is
			// changed again.
			FollowTargetCamera.UseCameraVelocityForBullets = mBoolParams[0];
		}
	}

    public void TogglePlaytestGUI()
    {

        // Opening pauses time, closes the console if it is focused and shows the cursor. Closing
        // hides the cursor and sets the time scale back to 1, whatever it was before.
        if (PlayTestGUI.activeSelf)
        {
            KeyTipManager.SetCursorVisibility(false, true);
            PlayTestGUI.SetActive(false);
            Time.timeScale = 1.0f;
        }
        else
        {
            if (mActive)
            {
                ToggleConsole();
            }
            KeyTipManager.SetCursorVisibility(true, true);
            PlayTestGUI.SetActive(true);
            Time.timeScale = 0f;
        }
        // Runs after the toggle, so keyboard maps for Rewired player 0 are disabled exactly while
        // the playtest GUI is open.
        foreach (var map in mInputPlayer.controllers.maps.GetAllMaps(Rewired.ControllerType.Keyboard))
        {
            map.enabled = !PlayTestGUI.activeSelf;
        }
    }

    void OpenPersistentPath()
    {

        // Forward slashes are turned into backslashes for explorer's "/select," argument; this
        // call relies on explorer.exe being available.
        string exploreToMe = Application.persistentDataPath.Replace("/", "\\");
        System.Diagnostics.Process.Start("explorer.exe", "/select," + exploreToMe);
    }

    void ShowPersistentPath()
    {

        Output("<color=#00ff00>" + Application.persistentDataPath + "</color>");
    }

	void LoadAndParseInitFile() {
		if (System.IO.File.Exists(mConsoleInitPath)) {
			using (System.IO.StreamReader sr = new System.IO.StreamReader(mConsoleInitPath)) {
				string fileContent = sr.ReadToEnd();
				// The text is split on '\n', and Trim then removes any '\r' left over from CRLF
				// line endings.
				string[] fileContentLines = fileContent.Split("\n"[0]);
				foreach (string line in fileContentLines) {
					string lineTrim = line.Trim();
					// Blank lines and lines starting with '#' are skipped. Every other line runs
					// through Evaluate, so it is added to the command cache and its output appears
					// in the console.
					if (!lineTrim.StartsWith("#") && lineTrim.Length > 0) {
						Evaluate(lineTrim, false);
					}
				}
			}
		}
	}
}
