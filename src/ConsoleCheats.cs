/*
 * Runs a hidden cheat menu. While the menu is hidden, button combinations from player one are
 * turned into digit codes and kept in a queue of at most ten entries. Starting after one second
 * and then every half second, EvaluateInputQueue folds the queue into a decimal number and opens
 * the menu when it matches a fixed value. While the menu is open, the D-pad moves Selector between
 * MenuPoints and Submit runs the action for the selected index. The world, level and god mode
 * choices live in fields, so they carry over from one opening of the menu to the next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class ConsoleCheats : MonoBehaviour 
{
	public RectTransform[] MenuPoints;

	public RectTransform Selector;

	public GameObject CheatMenu;

    private Queue<int> _inputQueue;

    void Start()
    {
        _inputQueue = new Queue<int>();
        // The method is named by a string, so renaming EvaluateInputQueue breaks this call without
        // a compile error. Input is recorded every frame but checked only every 0.5 s.
        InvokeRepeating("EvaluateInputQueue", 1, 0.5f);
    }

    /// <summary>
    /// Index into MenuPoints; the switch in ActivateCurrentMenuPoint assumes points 0 to 6 are in
    /// exactly that order.
    /// </summary>
    private int _currentMenuPoint = 0;
    /// <summary>
    /// World stays in 0 to 2 and level in 0 to 10, so each world has 11 levels; both are shown and
    /// used 1-based where needed.
    /// </summary>
    private int _selectedWorld = 0;
    private int _selectedLevel = 0;
    private bool _godMode = false;

	void Update()
	{
		// The menu's active state picks the mode: cheat-code listening or menu navigation.
		if (CheatMenu.activeSelf.Equals(false))
		{
			CheckForCheatInput();
		}
		else
		{
			//UI Navigation
			if (PressureInputManager.PlayerOne.GetButtonDown("DPadUp"))
			{
				_currentMenuPoint--;
				// Moving up from the first point wraps to the last.
				if (_currentMenuPoint < 0)
				{
					_currentMenuPoint = MenuPoints.Length-1;
				}

				Selector.position = MenuPoints[_currentMenuPoint].position;
				// The selector is drawn 20 units smaller on each axis than the point, e.g. 200x50
				// becomes 180x30.
				Selector.sizeDelta = MenuPoints[_currentMenuPoint].sizeDelta - new Vector2(20,20);
			}
			else if (PressureInputManager.PlayerOne.GetButtonDown("DPadDown"))
			{
				_currentMenuPoint++;
				if (_currentMenuPoint == MenuPoints.Length)
				{
					_currentMenuPoint = 0;
				}

				Selector.position = MenuPoints[_currentMenuPoint].position;
				Selector.sizeDelta = MenuPoints[_currentMenuPoint].sizeDelta - new Vector2(20,20);
			}
			// Submit is checked separately from the D-pad, so a move and a Submit in the same
			// frame act on the newly selected point.
			if(PressureInputManager.PlayerOne.GetButtonDown("Submit"))
			{	
				ActivateCurrentMenuPoint();
			}

		}
	}

	void ActivateCurrentMenuPoint()
	{
		switch(_currentMenuPoint)
		{

		// Labels change only when the menu point has a Text component, but the unlock itself runs
		// either way.
		case 0:
			//ALL LEVELS UNLOCKED
			Text unlocked = MenuPoints[_currentMenuPoint].GetComponent<Text>();
			if (unlocked != null)
			{
				unlocked.text = "UNLOCKED";
			}
			GameConsole.instance.UnlockAllLevels();
			break;
		case 1:
			//SELECT WORLD
			_selectedWorld +=1;
			// Cycles 0, 1, 2, then back to 0, with one label for each world.
			if (_selectedWorld > 2)
			{
				_selectedWorld = 0;
			}
			Text world = MenuPoints[_currentMenuPoint].GetComponent<Text>();
			if (world != null)
			{
				if(_selectedWorld == 0)
					world.text = "RB";
				if(_selectedWorld == 1)
					world.text = "CS";
				if(_selectedWorld == 2)
					world.text = "UG";
			}
			break;
		case 2:
			//SELECT LEVEL
			_selectedLevel +=1;
			if (_selectedLevel > 10)
			{
				_selectedLevel = 0;
			}
			Text level = MenuPoints[_currentMenuPoint].GetComponent<Text>();
			if (level != null)
			{
				// Shown 1-based as two digits: 0 shows "01" and 10 shows "11".
				level.text = (_selectedLevel + 1).ToString("00");
			}
			break;
		case 3:
			//LOAD LEVEL
			string levelstring = string.Empty;
			if (_selectedWorld == 0)
			{
				levelstring += "riverbed";
			}
			if (_selectedWorld == 1)
			{
				levelstring += "castle";
			}
			if (_selectedWorld == 2)
			{
				levelstring += "underground";
			}
			// The scene name is the world prefix plus the 1-based level, e.g. world 1 with
			// _selectedLevel 4 gives "castle5".
			levelstring += (_selectedLevel + 1);
			
			// Index counts 11 levels per world: world 1, _selectedLevel 4 gives 4 + 11 = 15.
			GameManager.Instance.CurrentLevelIndex = _selectedLevel + _selectedWorld * 11;
			ScenePreloader.LoadScene(levelstring, true);
			break;

		case 4:
			//GODMODE
			Text godmode = MenuPoints[_currentMenuPoint].GetComponent<Text>();
			if (godmode != null)
			{
                // The toggle, including the console calls, happens only when this point has a Text
                // component; otherwise pressing Submit changes nothing.
                if (_godMode == false)
                {
                    godmode.text = "ON";
                    _godMode = true;
                    // Each console command here is preceded by its parameter setter, and the pairs
                    // are kept in that order.
                    GameConsole.instance.SetBoolParam(true);
                    GameConsole.instance.Godmode();
                }
                else
                {
                    godmode.text = "OFF";
                    _godMode = false;
                    GameConsole.instance.SetBoolParam(false);
                    GameConsole.instance.Godmode();
                }
               
			}
			break;

		case 5:
			//EQUIP ARMOR BOOST PEA
			
			GameConsole.instance.SetFloatParam(5);
			GameConsole.instance.EquipArmor();
			GameConsole.instance.SetFloatParam(3);
			GameConsole.instance.EquipSpittingMary();
			GameConsole.instance.SetFloatParam(3);
			GameConsole.instance.EquipBoost();
			break;


		case 6:
			//CLOSE MENU
			CheatMenu.SetActive(false);
			break;
		}
	}

	void CheckForCheatInput()
	{
		// Nothing is recorded unless some button went down this frame, and a press without a D-pad
		// direction held adds nothing.
		if (PressureInputManager.PlayerOne.GetAnyButtonDown() == true)
		{
			if (PressureInputManager.PlayerOne.GetButton("DPadUp"))
			{
				if(PressureInputManager.PlayerOne.GetButtonDown("Submit"))
				{
					_inputQueue.Enqueue(0);
				}
				else if(PressureInputManager.PlayerOne.GetButtonDown("Cancel"))
				{
					_inputQueue.Enqueue(1);
				}
				else if(PressureInputManager.PlayerOne.GetButtonDown("Primary Menu"))
				{
					_inputQueue.Enqueue(2);
				}
				else if(PressureInputManager.PlayerOne.GetButtonDown("Secondary Menu"))
				{
					_inputQueue.Enqueue(3);
				}

				
				//RESET
				else
				{
					// With DPadUp held, any press other than the four listed records a 6, which
					// breaks a partly entered code.
					_inputQueue.Enqueue(6);	
				}
			}
			else if (PressureInputManager.PlayerOne.GetButton("DPadDown"))
			{
				
				//UTILITIES
				if(PressureInputManager.PlayerOne.GetButtonDown("Left Trigger"))
				{
					_inputQueue.Enqueue(4);	
				}
				else if(PressureInputManager.PlayerOne.GetButtonDown("Right Trigger"))
				{
					_inputQueue.Enqueue(5);
				}
				
				//RESET
				else if (PressureInputManager.PlayerOne.GetButton("DPadDown") == false)
				{
					_inputQueue.Enqueue(6);	
				}
			}
		}

        // At most one entry is added per frame, so dropping the oldest one keeps the queue at the
        // last ten entries.
        if (_inputQueue.Count > 10)
            _inputQueue.Dequeue();
	}

    private void EvaluateInputQueue()
    {
        long compareNumber = 0;
        long placeHolder = 1;
        // Iteration runs oldest first, so the oldest entry becomes the ones digit: oldest to
        // newest [2, 0, 3] gives 2 + 0*10 + 3*100 = 302. The sum is a long because ten digits can
        // exceed int.
        foreach (int entry in _inputQueue)
        {
            compareNumber += entry * placeHolder;
            placeHolder *= 10;
        }

		if(compareNumber == 5454101023)
        {
			Debug.Log("CHEATER!");

			// Clearing is needed because the queue stops changing while the menu is open;
			// otherwise the same match would reopen the menu on the next tick after closing it.
			_inputQueue.Clear();
			CheatMenu.SetActive(true);
        }
    }
}
