/*
 * Shows the credits, then returns to the main menu. It fades its Image to transparent black over 3
 * seconds and loads the MainMenu scene in the background with activation held back. After 4.5
 * seconds it shows the Credits object and waits for Cancel or Submit on the Rewired system player.
 */
using DG.Tweening;
using Rewired;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreditsFadeIn : MonoBehaviour
{
    public GameObject Credits;

    private AsyncOperation mMainMenuSceneLoad;

    private void Start()
    {
        if (GenericSingletonBehaviour<KeyTipManager>.hasInstance)
        {
            KeyTipManager.SetCursorState(true, false);
        }

        Image component = GetComponent<Image>();
        component.DOColor(new Color(0f, 0f, 0f, 0f), 3f);
        mMainMenuSceneLoad = SceneManager.LoadSceneAsync("MainMenu");
        mMainMenuSceneLoad.allowSceneActivation = false;
        Invoke("RollCredits", 4.5f);
    }

    private void RollCredits()
    {
        Credits.SetActive(true);
        StartCoroutine(LeaveCredits());
    }

    private IEnumerator LeaveCredits()
    {
        while (!ReInput.players.SystemPlayer.GetButtonDown("Cancel") && !ReInput.players.SystemPlayer.GetButtonDown("Submit"))
        {
            yield return null;
        }

        Leave();
    }

    public void Leave()
    {
        // Releases the held-back scene load, so MainMenu activates once loading has finished.
        mMainMenuSceneLoad.allowSceneActivation = true;
    }
}
