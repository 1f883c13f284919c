/*
 * Lets a Rewired button press fire a UI Button's onClick, checking player one first, then player
 * two if enabled, then any player if enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

[RequireComponent (typeof(Button))]
public class ButtonAddInput : MonoBehaviour
{
	public string rewiredButton;
    public bool IncludePlayerTwoInput = false;
    public bool CheckAnyPlayer;

	Button button;
	Rewired.Player inputPlayer;
  Rewired.Player inputPlayer2;

  void Start()
  {
    button = GetComponent<Button> ();
    inputPlayer = PressureInputManager.PlayerOne;
    inputPlayer2 = PressureInputManager.PlayerTwo;
  }

  void Update ()
  {
    		// Because of the else-if chain, onClick is invoked at most once per frame, even when
    		// several players press the button together.
    		if( inputPlayer.GetButtonDown(rewiredButton) )
    				button.onClick.Invoke();
      		else if( IncludePlayerTwoInput && inputPlayer2.GetButtonDown(rewiredButton) )
              button.onClick.Invoke();
        else if (CheckAnyPlayer && PressureInputManager.AnyPlayer.GetButtonDown(rewiredButton))
        {
          Debug.Log("Invoking buttonclick!");
          button.onClick.Invoke();
        }
  }
}
