/*
 * Drives a settings menu made of one or more groups of AbstractSetting rows. Update reads the
 * vertical menu axis and the mouse: stick input moves the highlighted row through MoveToIndex and
 * eases the group's ScrollRect toward mScrollTarget, while the mouse wheel nudges the current
 * scrollbar directly. mCurrentSettingsGroup and mCurrentSetting index into SettingGroups and are
 * shared by every method, so the group must be set before any row is looked up.
 * MoveSelectionToTarget is the common path that changes the selected row, computes the scroll
 * target and tweens the selection marker. Switch events from the first group's rows reveal the
 * Apply button, and OnSettingsApplied hides it again.
 */
using DG.Tweening;
using Rewired;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class SettingsPanel : MonoBehaviour
{
    public const bool SHOW_PC_SETTINGS = true;

    [SerializeField]
    public SettingGroup[] SettingGroups;
    /// <summary>
    /// Index into SettingGroups of the visible group; every row lookup goes through it.
    /// </summary>
    private int mCurrentSettingsGroup;
    /// <summary>
    /// Index of the highlighted row within the current group's settings array.
    /// </summary>
    private int mCurrentSetting;

    private Vector3 lastCursorPos;
    /// <summary>
    /// Set when the user starts dragging the scrollbar; while it is set, Update stops easing the
    /// scroll position so it does not fight the drag. MoveToIndex clears it on the next stick step.
    /// </summary>
    private bool isScrolbararDragged;

    [SerializeField]
    private bool mHardLock;
    private bool mLock;
    private Transform mSelectionTarget;
    /// <summary>
    /// Cleared when a stick step starts and set again when the marker tween finishes, so holding
    /// the stick steps one row per 0.2 s tween rather than one row per frame.
    /// </summary>
    private bool isMovingSelectionPossible;
    private const float MIN_SCROLL_SPEED = 1f;
    public float SelectionScrollTime = 0.5f;
    /// <summary>
    /// Fraction of the scrollable range that Update eases toward, 0 at the top and 1 at the bottom;
    /// the ScrollRect's normalized position is its complement, 1 - mScrollTarget.
    /// </summary>
    private float mScrollTarget;
    [SerializeField]
    public SecondaryActionEvent OnSecondaryAction;

    public Button ApplyButton, BackButton;

    private Scrollbar _currentScrollbar;

    /// <summary>
    /// Set to -1 in Start when menu axes are vertically inverted, which flips the sign of the stick
    /// reading.
    /// </summary>
    private float mVerticalMenuAxisFactor = 1f;
    /// <summary>
    /// True after mouse movement or a click, false after a stick step; it decides which of the two
    /// scroll behaviors Update runs.
    /// </summary>
    private bool currentlyUsingMouseInput;
    private float verticalMenuMovement;


    /// <summary>
    /// Reports mLock, which MoveSelectionToTarget and LockInput(true) set and OnEnable and
    /// LockInput(false) clear.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return mLock;
        }
    }

    /// <summary>
    /// Passed as the OnComplete callback of the marker tween so stick navigation reopens once the
    /// marker arrives.
    /// </summary>
    private void MakeMovingSelectionPossible()
    {
        isMovingSelectionPossible = true;
    }

    private void Start()
    {
        // Read once in Start, so changing the axis setting while this panel exists does not reach
        // it.
        if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.VInverted ||
            SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
            mVerticalMenuAxisFactor = -1f;
        }
    }

    private void Update()
    {
        verticalMenuMovement = PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu");
        verticalMenuMovement *= mVerticalMenuAxisFactor;

        // Only deflections beyond 0.5 count, and the isMovingSelectionPossible gate allows one
        // step per finished tween.
        if (!mHardLock && isMovingSelectionPossible && Mathf.Abs(verticalMenuMovement) > 0.5f)
        {
            currentlyUsingMouseInput = false;

            // The magnitude already exceeds 0.5, so this branch means a reading below -0.5, which
            // moves down (direction true); a reading above 0.5 moves up.
            if (verticalMenuMovement < 0.5f)
            {
                MoveToIndex(GetNextAvailableSetting(mCurrentSetting, true));
            }

            if (verticalMenuMovement > 0.5f)
            {
                MoveToIndex(GetNextAvailableSetting(mCurrentSetting, false));
            }
        }

        // Cursor movement over 0.5 pixels or a left or right click switches to mouse mode until
        // the next stick step.
        if (Vector3.Distance(Input.mousePosition, lastCursorPos) > 0.5f ||
            Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            currentlyUsingMouseInput = true;
        }
        lastCursorPos = Input.mousePosition;


        if (currentlyUsingMouseInput)
        {
            float inputScrollAxis = Input.GetAxis("Mouse ScrollWheel");

            if (_currentScrollbar != null && Mathf.Abs(inputScrollAxis) > 0.01f)
            {
                // The step grows with the square of the handle size: a handle covering half the
                // track (size 0.5) moves 0.5 × 0.5 × 0.4 = 0.1 per wheel event, in the wheel's
                // direction.
                _currentScrollbar.value += (_currentScrollbar.size * _currentScrollbar.size * 0.4f) * Mathf.Sign(inputScrollAxis);
            }
        }

        if (!currentlyUsingMouseInput)
        {
            ScrollRect scrollTarget = SettingGroups[mCurrentSettingsGroup].ScrollArea;

            if (scrollTarget != null && !isScrolbararDragged)
            {
                float lenTarget;
                // Signed distance from the goal: the goal position is 1 - mScrollTarget, so this
                // is the current position minus the goal.
                lenTarget = (scrollTarget.verticalNormalizedPosition + mScrollTarget) - 1f;

                // Within 0.02 of the goal the position is snapped onto it.
                if ((Mathf.Abs(lenTarget) < 0.02f))
                {
                    scrollTarget.verticalNormalizedPosition = 1f - mScrollTarget;
                    // mScrollTarget is clamped to 0..1 where it is computed, so these only move a
                    // value outside that range back toward it at one unit per second.
                    if (mScrollTarget > 1f)
                    {
                        mScrollTarget -= Time.unscaledDeltaTime;
                    }
                    if (mScrollTarget < 0f)
                    {
                        mScrollTarget += Time.unscaledDeltaTime;
                    }
                }
                else
                {
                    float scrollDistPerSecond;
                    // Covers the remaining gap in SelectionScrollTime but never slower than one
                    // unit per second. Example: position 1 and goal 0.333 give lenTarget 0.667 and
                    // a speed of 1.333 per second with the default 0.5; a gap of 0.1 gives 0.2,
                    // which is raised to 1. Unscaled time keeps it moving while the time scale is
                    // zero.
                    scrollDistPerSecond = lenTarget / SelectionScrollTime;
                    if (scrollDistPerSecond >= 0f && scrollDistPerSecond < 1f) { scrollDistPerSecond = 1f; }
                    if (scrollDistPerSecond <= 0f && scrollDistPerSecond > -1f) { scrollDistPerSecond = -1f; }

                    scrollTarget.verticalNormalizedPosition -= scrollDistPerSecond * Time.unscaledDeltaTime;
                }
            }
        }
    }

    private void OnEnable()
    {
        isMovingSelectionPossible = true;
        RegisterAbstractSettingsOnSwitchEventHandlers();

        mLock = false;

        // Rows may still hold a lock from the last time the panel was open, so each non-null row
        // of the current group is released.
        for (int i = 0; i < SettingGroups[mCurrentSettingsGroup].settings.Length; i++)
        {
            if (SettingGroups[mCurrentSettingsGroup].settings[i] != null)
            {
                SettingGroups[mCurrentSettingsGroup].settings[i].ReleaseLock();
            }
        }

        _currentScrollbar = SettingGroups[mCurrentSettingsGroup].ScrollBar;
        // Puts the marker on row 0 and scrolls to the top each time the panel opens.
        ResetSelectionToFirstEntry();

        if (ApplyButton != null)
        {
            // The Apply button starts hidden and disabled until OnSettingsChanged reveals it on
            // the first change; the scale reset undoes a punch tween left unfinished when the
            // panel was disabled.
            ApplyButton.interactable = false;

            RectTransform rectTransform = ApplyButton.GetComponent<RectTransform>();
            CanvasGroup canvasGroup = ApplyButton.GetComponent<CanvasGroup>();

            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0;
            }

            if (rectTransform != null)
            {
                rectTransform.localScale = Vector3.one;
            }
        }

        // Row 0's activeSelf is read only after a one-frame wait, so activity changes made later
        // in the enabling frame are seen.
        StartCoroutine(SelectFirstAvailableSetting());
    }

    private void OnDisable()
    {
        RemoveAbstractSettignsOnSwitchEventHandlers();
    }

    private void RegisterAbstractSettingsOnSwitchEventHandlers()
    {
        // Only the first group's rows are subscribed, whichever group is current; the removal in
        // OnDisable mirrors this so listeners are not added twice across re-enables.
        SettingGroup settingGroup = this.SettingGroups[0];

        for (int i = 0; i < settingGroup.settings.Length; i++)
        {
            settingGroup.settings[i].OnSwitch.AddListener(OnSettingSwitchHandle);
        }
    }

    private void RemoveAbstractSettignsOnSwitchEventHandlers()
    {
        SettingGroup settingGroup = this.SettingGroups[0];

        for (int i = 0; i < settingGroup.settings.Length; i++)
        {
            settingGroup.settings[i].OnSwitch.RemoveListener(OnSettingSwitchHandle);
        }
    }

    private void OnSettingSwitchHandle(int currentSetting)
    {
        this.OnSettingsChanged();
    }

    /// <summary>
    /// Walks from startIndex in the given direction, skipping rows whose GameObject is inactive,
    /// and returns the first active one. Walking off either end clamps to the last or first row,
    /// and if that row is inactive too, startIndex is returned. Example with five rows, start 3,
    /// going down, row 4 inactive: row 4 is tested, then index 5 clamps to 4, which is inactive, so
    /// 3 is returned; if row 4 were active, 4 would be returned.
    /// </summary>
    private int GetNextAvailableSetting(int startIndex, bool direction)
    {
        // Positive direction denotes down, negative denotes up

        GameObject nextGO = null;

        int theDirection = direction ? 1 : -1;
        int resultingIndex = 0;

        // Check for inactive setting
        int testIndex = startIndex + theDirection;
        while (nextGO == null || !nextGO.activeSelf)
        {
            // Check for walking out of bounds
            if (testIndex >= SettingGroups[mCurrentSettingsGroup].settings.Length)
            {
                testIndex = SettingGroups[mCurrentSettingsGroup].settings.Length - 1;

                // If the last GO isn't active either return our current index
                if (!SettingGroups[mCurrentSettingsGroup].settings[testIndex].gameObject.activeSelf)
                {
                    return startIndex;
                }
            }

            if (testIndex < 0)
            {
                testIndex = 0;

                // If the first GO isn't active either return our current index
                if (!SettingGroups[mCurrentSettingsGroup].settings[testIndex].gameObject.activeSelf)
                {
                    return startIndex;
                }
            }

            // Set test GO by index
            nextGO = SettingGroups[mCurrentSettingsGroup].settings[testIndex].gameObject;

            resultingIndex = testIndex;

            testIndex += theDirection;
        }

        return resultingIndex;
    }

    public void MoveToIndex(int newIndex)
    {
        // An index outside the array only reopens stick navigation; the same index does nothing
        // and leaves the flag as it was.
        if (newIndex >= 0 && newIndex < SettingGroups[mCurrentSettingsGroup].settings.Length)
        {
            if (newIndex != mCurrentSetting)
            {
                isScrolbararDragged = false;
                SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].Select(false);
                mCurrentSetting = newIndex;
                SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].Select(true);
                // Blocks further stick steps until the marker tween completes.
                isMovingSelectionPossible = false;

                if (MenuSoundPlayer.instance) { MenuSoundPlayer.instance.PlaySelect(); }

                // The row was already switched above, so the search inside MoveSelectionToTarget
                // finds and reselects the same row.
                MoveSelectionToTarget(SettingGroups[mCurrentSettingsGroup].settings[newIndex].GetComponent<RectTransform>());
            }
        }
        else
        {
            isMovingSelectionPossible = true;
        }
    }


    /// <summary>
    /// Called on mouse hover; it acts only in mouse mode with a moved cursor, and passes
    /// adjustScrollbar false so hovering never auto-scrolls the list.
    /// </summary>
    public void GoToSetting(RectTransform target)
    {
        if (!mHardLock && currentlyUsingMouseInput && PressureInputManager.MousePosChanged)
        {
            MoveSelectionToTarget(target, false);

            if (MenuSoundPlayer.instance) { MenuSoundPlayer.instance.PlaySelect(); }
        }
    }

    public void ActivateCurrentSetting()
    {
        SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].Activate();
    }

    /// <summary>
    /// Reacts only to the first change after the button was hidden; later changes find it
    /// interactable and skip the fade and punch. SetUpdate(true) runs the tweens on unscaled time.
    /// </summary>
    private void OnSettingsChanged()
    {
        if (ApplyButton != null && ApplyButton.interactable == false)
        {
            ApplyButton.interactable = true;

            RectTransform rectTransform = ApplyButton.GetComponent<RectTransform>();
            CanvasGroup canvasGroup = ApplyButton.GetComponent<CanvasGroup>();

            if (canvasGroup != null)
            {
                canvasGroup.DOFade(1f, 0.2f).SetUpdate(true);
            }

            if (rectTransform != null)
            {
                rectTransform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 10).SetUpdate(true);
            }
        }
    }

    /// <summary>
    /// Reverse of OnSettingsChanged: fades the button out once and does nothing if it is already
    /// disabled.
    /// </summary>
    public void OnSettingsApplied()
    {
        if (ApplyButton != null && ApplyButton.interactable == true)
        {
            ApplyButton.interactable = false;

            RectTransform rectTransform = ApplyButton.GetComponent<RectTransform>();
            CanvasGroup canvasGroup = ApplyButton.GetComponent<CanvasGroup>();

            if (canvasGroup != null)
            {
                canvasGroup.DOFade(0f, 0.2f).SetUpdate(true);
            }

            if (rectTransform != null)
            {
                rectTransform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 10).SetUpdate(true);
            }
        }
    }

    /// <summary>
    /// Common path for selecting a row by its RectTransform: it finds the matching row and moves
    /// the selection there, computes a new scroll target, swaps between the group marker and the
    /// row marker, then tweens Selection to the target's local y in 0.2 s. If no row matches, the
    /// index stays but the marker still moves.
    /// </summary>
    public void MoveSelectionToTarget
        (RectTransform target, bool adjustScrollbar = true, bool jump = false)
    {
        mLock = true;
        mSelectionTarget = target;

        for (int i = 0; i < SettingGroups[mCurrentSettingsGroup].settings.Length; i++)
        {
            GameObject go = SettingGroups[mCurrentSettingsGroup].settings[i].gameObject;
            if (go.GetComponent<RectTransform>() == target)
            {
                SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].Select(false);
                mCurrentSetting = i;
                SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].Select(true);
                break;
            }
        }

        if (adjustScrollbar && SettingGroups[mCurrentSettingsGroup].ScrollArea != null)
        {
            // Adjust the Scroll Bar
            float viewAreaHeight, itemHeight, scrollAreaHeight;

            Rect scrollAreaRect = SettingGroups[mCurrentSettingsGroup].ScrollArea.GetComponent<RectTransform>().rect;
            viewAreaHeight = scrollAreaRect.height;
            itemHeight = target.rect.height;
            scrollAreaHeight = itemHeight * SettingGroups[mCurrentSettingsGroup].settings.Length;

            // Scrolls just enough for the target plus two row heights to fit in the view, as a
            // fraction of the scrollable extent. Example: 10 rows of 50 give 500, and a 200 view
            // with target y -300 gives ((300 + 100) - 200) / (500 - 200) = 0.667; rows whose lower
            // margin is already in view give 0.
            mScrollTarget = Mathf.Max(Mathf.Max((-target.localPosition.y + (itemHeight * 2)) - viewAreaHeight, 0) / (scrollAreaHeight - viewAreaHeight), 0);
            mScrollTarget = Mathf.Clamp01(mScrollTarget);
        }

        // Group selection visibility
        if (mCurrentSetting == 0 && SettingGroups[mCurrentSettingsGroup].GroupSelection != null)
        {
            SettingGroups[mCurrentSettingsGroup].GroupSelection.gameObject.SetActive(true);
            SettingGroups[mCurrentSettingsGroup].Selection.gameObject.SetActive(false);
        }
        if (mCurrentSetting > 0 && SettingGroups[mCurrentSettingsGroup].GroupSelection != null)
        {
            SettingGroups[mCurrentSettingsGroup].GroupSelection.gameObject.SetActive(false);
            SettingGroups[mCurrentSettingsGroup].Selection.gameObject.SetActive(true);
        }

        // Move selection
        SettingGroups[mCurrentSettingsGroup].Selection.DOLocalMoveY(mSelectionTarget.localPosition.y, 0.2f).
            SetEase(Ease.OutBack).OnComplete(MakeMovingSelectionPossible).SetUpdate(true);
    }

    private void ResetSelectionToFirstEntry()
    {
        // Move scroll position on top
        ScrollRect scrollArea = SettingGroups[mCurrentSettingsGroup].ScrollArea;
        if (scrollArea != null)
        {
            // 1 is the top of the list in ScrollRect's normalized coordinates.
            scrollArea.verticalNormalizedPosition = 1f;
        }

        // Absolute selection change
        if (SettingGroups[mCurrentSettingsGroup].settings[0].GetComponent<RectTransform>() != null)
        {
            MoveSelectionToTarget(SettingGroups[mCurrentSettingsGroup].settings[0].GetComponent<RectTransform>(), true, true);
        }
    }

    public void SetCurrentSettingRight()
    {
        if (SettingGroups[mCurrentSettingsGroup].settings.Length > 0)
        {
            // Right and left input change the value of the highlighted row; an empty group is
            // ignored.
            SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].NextSetting();
        }
    }

    public void SetCurrentSettingLeft()
    {
        if (SettingGroups[mCurrentSettingsGroup].settings.Length > 0)
        {
            SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].PreviousSetting();
        }
    }

    /// <summary>
    /// This shows the chosen group and hides the current one, then resets the selection to row 0 of
    /// the new group. The current row of the old group is deselected before the switch.
    /// </summary>
    public void SwitchToAlternativePanel(int index)
    {
        // Picking the group that is already visible does nothing.
        if (index != mCurrentSettingsGroup)
        {
            SettingGroups[index].ScrollArea.verticalScrollbar.gameObject.SetActive(true);
            SettingGroups[index].ScrollArea.gameObject.SetActive(true);
            // A vertical scrollbar value of 1 is the top, so the new list opens scrolled up.
            SettingGroups[index].ScrollArea.verticalScrollbar.value = 1f;

            SettingGroups[mCurrentSettingsGroup].ScrollArea.verticalScrollbar.gameObject.SetActive(false);
            SettingGroups[mCurrentSettingsGroup].ScrollArea.gameObject.SetActive(false);
            SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].Select(false);

            mCurrentSettingsGroup = index;

            _currentScrollbar = SettingGroups[mCurrentSettingsGroup].ScrollBar;

            // Absolute selection change
            mCurrentSetting = 0;
            SettingGroups[mCurrentSettingsGroup].settings[mCurrentSetting].Select(true);

            // Keeps Update from scrolling the new list away from the top it was just set to.
            mScrollTarget = 0f;
        }
    }

    private IEnumerator SelectFirstAvailableSetting()
    {
        yield return null;
        if (!SettingGroups[mCurrentSettingsGroup].settings[0].gameObject.activeSelf)
        {
            MoveToIndex(GetNextAvailableSetting(0, true));
        }
    }

    public void OnBeginDragScrolbar()
    {
        if (!mHardLock)
        {
            isScrolbararDragged = true;
        }
    }

    public void TriggerSecondaryAction()
    {
        OnSecondaryAction.Invoke();
    }

    public void LockInput(bool enabled)
    {
        Debug.Log("LockInput " + enabled);

        // Locking sets both flags and unlocking clears both, which also releases the lock taken by
        // any earlier selection move; the Back button follows the lock.
        mLock = mHardLock = enabled;
        if (BackButton != null)
        {
            BackButton.interactable = !enabled;
        }
    }

    [Serializable]
    public struct SettingGroup
    {
        /// <summary>
        /// Rows in display order; mCurrentSetting and GetNextAvailableSetting index this array.
        /// </summary>
        public AbstractSetting[] settings;
        public ScrollRect ScrollArea;
        /// <summary>
        /// Scrollbar that the mouse wheel drives while this group is current.
        /// </summary>
        public Scrollbar ScrollBar;
        public RectTransform GroupSelection;
        public RectTransform Selection;
    }

    [Serializable]
    public class SecondaryActionEvent : UnityEvent
    {
    }
}
