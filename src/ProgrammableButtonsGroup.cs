/*
 * Turns the ProgrammableButton children into a menu with one selected index. Start collects the
 * buttons and subscribes to their events, so a hover selects a button and a click reports its
 * index through OnButtonClicked. A coroutine started in OnEnable polls input: Submit clicks the
 * current button, and vertical menu axis pushes past 0.7 move to the next or previous Enabled
 * button, then wait up to 0.3 s or until release. SelectButton moves and squashes the marker and
 * shows the button's icon.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ProgrammableButtonsGroup : MonoBehaviour
{
    public RectTransform SelectionMarker;
    public bool LoopSelection = false;
    private ProgrammableButton[] buttons;
    private int currentSelectedButton;
    public Image IconDisplay;
    /// <summary>
    /// Set to -1 when the settings invert the vertical menu axis; multiplies the axis read in
    /// UpdateButtons.
    /// </summary>
    private float mVerticalMenuAxisFactor = 1;

    public event UnityEngine.Events.UnityAction<int, ProgrammableButton> OnButtonClicked;

    void Start()
    {
        this.buttons = GetComponentsInChildren<ProgrammableButton>(true);
        foreach(ProgrammableButton button in this.buttons)
        {
            button.OnButtonEntered += delegate (ProgrammableButton enteredButton) { SelectButton(enteredButton); };
            button.OnButtonPressed += delegate (ProgrammableButton pressedButton)
            {
                // The index is looked up at click time and is -1 for a button not in the array.
                int wantedIndex = Array.IndexOf(buttons, pressedButton);
                if(OnButtonClicked != null)
                {
                    OnButtonClicked(wantedIndex, pressedButton);
                }
            };
        }
        // Index 0 is the default selection, so its icon is shown first.
        if(IconDisplay != null && buttons[0] != null && buttons[0].ButtonIcon != null)
        {
            IconDisplay.sprite = buttons[0].ButtonIcon;
        }
        if(SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.VInverted ||
            SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
            mVerticalMenuAxisFactor = -1;
        }
    }

    void OnEnable()
    {
        StartCoroutine(UpdateButtons());
    }

    IEnumerator UpdateButtons()
    {
        // OnEnable runs before Start, so this wait also lets Start fill buttons before the loop
        // reads them.
        yield return new WaitForSeconds(0.1f);
        while(true)
        {
            float yMove = PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu") * mVerticalMenuAxisFactor;
            // Submit takes precedence over movement in the same frame.
            if(PressureInputManager.AnyPlayer.GetButtonDown("Submit"))
            {
                ClickCurrentButton();
            }
            else if(yMove < -0.7f)
            {
                // A negative axis value moves to the next index and a positive one to the
                // previous.
                if(SelectNext())
                {
                    MenuSoundPlayer.instance.PlaySelect();
                    // Holding the axis repeats the move every 0.3 s, while a fresh push after
                    // release moves at once.
                    yield return WaitForSecondsOrInputReleased(0.3f);
                }
            }
            else if(yMove > 0.7f)
            {
                if(SelectPrevious())
                {
                    MenuSoundPlayer.instance.PlaySelect();
                    yield return WaitForSecondsOrInputReleased(0.3f);
                }
            }
            yield return null;
        }
    }

    IEnumerator WaitForSecondsOrInputReleased(float seconds)
    {
        while(seconds > 0.0f && Mathf.Abs(PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu")) > 0.7f)
        {
            // Time.deltaTime is scaled, so with a time scale of zero only releasing the axis ends
            // the wait.
            seconds -= Time.deltaTime;
            yield return null;
        }
    }

    void SelectButton(ProgrammableButton button, int index = -1)
    {
        // Callers that already know the index pass it to skip the search; hover passes none.
        if(index == -1) {
            index = Array.IndexOf(this.buttons, button);
        }
        if(MenuSoundPlayer.instance != null) { MenuSoundPlayer.instance.PlaySelect(); }
        this.currentSelectedButton = index;
        DOTween.Kill(SelectionMarker);
        // The marker squashes to 0.8 by 1.3 in 0.1 s, then springs back; the move tween ignores
        // time scale.
        SelectionMarker.DOScale(new Vector3(0.8f, 1.3f, 1.0f), 0.1f).OnComplete(delegate () { SelectionMarker.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack); });
        SelectionMarker.DOLocalMove(button.GetComponent<RectTransform>().localPosition, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        if(IconDisplay != null && button.ButtonIcon != null)
        {
            IconDisplay.sprite = button.ButtonIcon;
        }
    }

    /// <summary>
    /// tries to select next button and returns if it was able to do so
    /// </summary>
    /// <returns>if next button could be selected</returns>
    public bool SelectNext()
    {
        bool success;
        int index = GetNextEnabledButtonIndex(out success);
        // On failure the selection stays, so a stick held at the edge replays no sound or tween.
        if (success)
            SelectButton(buttons[index], index);
        return success;
    }

    /// <summary>
    /// tries to select previous button and returns if it was able to do so
    /// </summary>
    /// <returns>if previous button could be selected</returns>
    public bool SelectPrevious()
    {
        bool success;
        int index = GetPreviousEnabledButtonIndex(out success);
        if (success)
            SelectButton(buttons[index], index);
        return success;
    }

    public void ClickCurrentButton()
    {
        if(this.OnButtonClicked != null)
        {
            // Reports the stored index even when that button's Enabled flag is false.
            OnButtonClicked(currentSelectedButton, buttons[currentSelectedButton]);
        }
    }

    /// <summary>
    /// Gets the next index (if exists, better not any error will occour!) of a child ProgrammableButton that is Enabled.
    /// </summary>
    /// <param name="success">Wether or not there exists a next Enabled child ProgrammableButton</param>
    private int GetNextEnabledButtonIndex(out bool success)
    {
        // Steps forward at most buttons.Length times. With three buttons, current 1, LoopSelection
        // on and buttons 2 and 0 disabled, it wraps past both and returns 1 with success true.
        int index = currentSelectedButton;
        success = false;
        for(int i = 0; i < buttons.Length; i++)
        {
            index++;
            if(index < buttons.Length)
            {
                if(buttons[index].Enabled == true) { success = true; return index; }
                else { continue; }
            }
            else if(LoopSelection)
            {
                index = 0;
                if(buttons[index].Enabled == true) { success = true; return index; }
                else { continue; }
            }
            else
            {
                // Without looping, reaching the end returns the last index with success false, so
                // the caller keeps its selection.
                return (buttons.Length - 1);
            }
        }
        // Reached when the search ends without finding an Enabled button; success stays false.
        return index;
    }

    /// <summary>
    /// Gets the previous index (if exists) of a child ProgrammableButton that is Enabled.
    /// </summary>
    /// <param name="success">Wether or not there exists a previous Enabled child ProgrammableButton</param>
    private int GetPreviousEnabledButtonIndex(out bool success)
    {
        // Mirrors GetNextEnabledButtonIndex, stepping backwards and wrapping to the last index.
        int index = this.currentSelectedButton;
        success = false;
        for(int i = 0; i < buttons.Length; i++)
        {
            index--;
            if(index >= 0)
            {
                if(buttons[index].Enabled == true) { success = true; return index; }
                else { continue; }
            }
            else if(LoopSelection)
            {
                index = buttons.Length - 1;
                if(buttons[index].Enabled == true) { success = true; return index; }
                else { continue; }
            }
            else
            {
                // Running past the start returns 0 with success false.
                return 0;
            }
        }
        return index;
    }
}
