/*
 * Runs a menu panel that closes itself on the Cancel button and plays its open and close animation
 * through the animator's "Toggle" trigger. On close it hands control back to the main menu object
 * or another object. SwitchToSubMenu chains to a follow-up panel.
 */
using UnityEngine;
using System;
using System.Collections;
using Rewired;

public class SubMenu : MonoBehaviour {

	[Serializable]
	public class SubMenuCancelEvent : UnityEngine.Events.UnityEvent { }

	public bool CancelHandled = true;
	public bool DisableGameObjectOnCancel = true;

	
	public MainMenuInput MainMenuObject;
	public GameObject ActivateObject;

	public SubMenu.SubMenuCancelEvent OnCancel = new SubMenu.SubMenuCancelEvent();

	private Animator mAnimator;
	private MenuSoundPlayer menuSounds;

	private void Start()
	{
		menuSounds = FindObjectOfType<MenuSoundPlayer>();
	}

    private void Awake()
    {
        mAnimator = GetComponent<Animator>();
    }

    private void Update()
    {
		// Cancel only counts while menu input is unlocked and CancelHandled is set, so clearing
		// CancelHandled stops this panel closing itself.
		if (!MainMenuInput.inputLocked && PressureInputManager.AnyPlayer.GetButtonDown("Cancel")  && CancelHandled)
        {
            CancelMenu();
		}
	}

    public void ShowMenu()
    {
        if (mAnimator != null)
        {
            mAnimator.SetTrigger("Toggle");
        }
    }

    public void CancelMenu()
    {
        if (mAnimator != null)
        {
            mAnimator.SetTrigger("Toggle");
        }

		if (menuSounds != null)
		{
			menuSounds.PlayBack();
		}

        // The close steps run in the same frame as the trigger and sound, before the main title is
        // restored.
        CancelMenuFinished();

		if (MainMenuInput.instance != null)
		{
			MainMenuInput.instance.SetTitleTextAndMenuVisibility(StringIdentifier.MainMenu_Title, true);
		}

	}

    public void CancelMenuFinished()
    {
        if (DisableGameObjectOnCancel)
        {
            gameObject.SetActive(false);
        }

        if (MainMenuObject != null)
        {
            MainMenuObject.Active = true;
		}

        if (ActivateObject != null)
        {
            ActivateObject.SetActive(true);
        }

		OnCancel.Invoke();
	}

    public void SwitchToSubMenu(SubMenu followup)
    {
        followup.gameObject.SetActive(true);
        followup.ShowMenu();
        // The hide coroutine waits 0.2 s, triggers the close animation, then waits another 0.2 s.
        // The old panel deactivates 0.4 s after the switch.
        StartCoroutine(HideMyself());
    }

    private IEnumerator HideMyself()
    {
        yield return new WaitForSeconds(0.2f);
        mAnimator.SetTrigger("Toggle");
        yield return new WaitForSeconds(0.2f);
        gameObject.SetActive(false);
    }


	private void OnDestroy()
	{
		if (OnCancel != null)
		{
			OnCancel.RemoveAllListeners();
		}
	}
}
