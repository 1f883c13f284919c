/*
 * Player two's drop-in dialog: it locks garage input while shown. Submit refunds and unequips
 * player two's items, Cancel only closes, and both clear the drop-in flag.
 */
using UnityEngine;
using Rewired;

public class DropInDialog : MonoBehaviour {


    public ShopGarage Garage;
    
    void OnEnable()
    {
        Garage.LockInput( true );
    }

    void OnDisable()
    {
        Garage.LockInput( false );
    }

	// Update is called once per frame
	void Update () {

        if (PressureInputManager.PlayerTwo.GetButtonDown("Submit"))
        {
            TakeRefund();
        }
        else if (PressureInputManager.PlayerTwo.GetButtonDown("Cancel"))
        {
            CloseDialog();
        }

	}


    public void CloseDialog()
    {
        ProfileDataManager.Instance.SetProfileDropIn( false );
        gameObject.SetActive( false );
    }


    public void TakeRefund()
    {
        // Switching to player two comes first, since SellEverything takes no player.
        Garage.SwitchToPlayer( PlayerInformation.PlayerNumber.two );
        Garage.UnequipEverything( PlayerInformation.PlayerNumber.two );
        Garage.SellEverything();
      
        CloseDialog();
    }
}
