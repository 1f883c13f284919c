/*
 * Moves a selection highlight between the MenuPoints with DOTween, treating index 0 as the
 * Continue entry, which is skipped while disabled. Each move kills running tweens on Selection,
 * plays a stretch-then-settle scale, and tweens Selection to the target's position. mLock blocks
 * keyboard moves until the position tween completes, while JumpToSelection moves regardless of the
 * lock and then sets it itself. The Continue state can be applied at once or deferred to OnEnable
 * through SetContinueEnabledStateWithOnEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using DG.Tweening;

public class MainMenu : MonoBehaviour {

	private const int MENU_POINT_COUNT_OFFSET = 0; // How many extra button the menu has besides the contiune and new game

	public float SelectionAnimationTime = 0.3f;
    public float LockDelay;

	private int mCurrentMenuPoint;
    private bool mLock;
    private bool mContinueEnabled = true;
    
    public RectTransform Selection;
    public RectTransform[] MenuPoints;

    /// <summary>
    /// The frame delta is taken from realtimeSinceStartup, so it ignores Time.timeScale.
    /// </summary>
    private float mDeltaT;
    private float mPreviousTime;

    private bool setContinueEnabledStateOnEnable = false;

    void Update()
    {
        mDeltaT = Time.realtimeSinceStartup - mPreviousTime;
        mPreviousTime = Time.realtimeSinceStartup;
    }

    void OnEnable()
    {
        if (setContinueEnabledStateOnEnable)
            SetContinueEnabledState(mContinueEnabled, true);

        KeyTipManager.SetCursorState(true, false);
    }

    /// <summary>
    /// Returns true only when a move starts. Past the last point it wraps to 0, or to 1 while
    /// Continue is disabled; e.g. with four points at index 3 and Continue disabled, the new index
    /// is 1.
    /// </summary>
    public bool MoveSelectorDown()
    {
        if (mLock == false)
        {
            int newPoint = mCurrentMenuPoint + 1;
            if (newPoint >= MenuPoints.Length)
            {
                newPoint = mContinueEnabled ? 0 : 1;
            }

            // When the wrapped index equals the current one, as with two points, Continue disabled
            // and the selection at 1, nothing moves and the method returns false.
            if (newPoint != mCurrentMenuPoint)
            {

                mLock = true;

                Selection.DOKill();
                Selection.DOScale(new Vector3(1f, 1.4f, 1f), 0.1f).OnComplete(delegate () {
                    Selection.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.OutBack);
                });

                // The lock is released only by this OnComplete. SetUpdate(true) runs the tween on
                // unscaled time, so it still completes while timeScale is zero.
                Selection.DOMove(this.MenuPoints[newPoint].position,0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(delegate ()
                {
                    mLock = false;
                });

                mCurrentMenuPoint = newPoint;

                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// Stepping below 0, or below 1 while Continue is disabled, wraps to the last index; e.g. at
    /// index 1 with Continue disabled, the new index is MenuPoints.Length - 1.
    /// </summary>
    public bool MoveSelectorUp()
    {
        if (mLock == false)
        {
            int newPoint = mCurrentMenuPoint - 1;

            // if continue is disabled dont allow user to go to it's position
            if (newPoint < 0 || (!mContinueEnabled && newPoint < 1))
            {
                newPoint = MenuPoints.Length - 1;
            }

            if (newPoint != mCurrentMenuPoint)
            {
                mLock = true;

                Selection.DOKill();
                Selection.DOScale(new Vector3(1f, 1.4f, 1f), 0.1f).OnComplete(delegate () {
                    Selection.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.OutBack);
                });
                Selection.DOMove(this.MenuPoints[newPoint].position, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(delegate ()
                {
                    mLock = false;
                });

                mCurrentMenuPoint = newPoint;

                return true;
            }
        }
        return false;
        
    }

    /// <summary>
    /// Gives the GameObject name of the currently selected point.
    /// </summary>
    public string CurrentMenuPoint {

		get { return MenuPoints [mCurrentMenuPoint].name; }

	}

    public void JumpToSelection(RectTransform target)
    {
        // Acts only when PressureInputManager reports mouse movement; otherwise the call is
        // ignored.
        if(PressureInputManager.MousePosChanged)
        {
            if (!mContinueEnabled && target == MenuPoints[0]) //0 is always the "Continue" button
                return;

            // The select sound and the tween run only for a point other than the current one.
            for (int index = 0; index < MenuPoints.Length; ++index)
            {
                if (index != mCurrentMenuPoint && target == MenuPoints[index])
                {
                    if (MenuSoundPlayer.instance != null)
                        MenuSoundPlayer.instance.PlaySelect();

                    mCurrentMenuPoint = index;
                    mLock = true;

                    Selection.DOKill();
                    Selection.DOScale(new Vector3(1f, 1.4f, 1f), 0.1f).OnComplete(delegate () {
                        Selection.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.OutBack);
                    });
                    Selection.DOMove(this.MenuPoints[index].position, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(delegate ()
                    {
                        mLock = false;
                    });

                    break;
                }
            }
        }
    }

    /// <summary>
    /// A disabled Continue is drawn at half alpha and stops receiving raycasts. MenuPoints[0] is
    /// expected to carry a Text component.
    /// </summary>
    public void SetContinueEnabledState(bool enabled, bool setSelectorLocalPosition)
    {
        mContinueEnabled = enabled;

        if (MenuPoints[0] != null)
        {
            Text continueText = MenuPoints[0].GetComponent<Text>();
            continueText.color = new Color(1, 1, 1, (mContinueEnabled) ? (1f) : (0.5f));
            continueText.raycastTarget = mContinueEnabled;

            // The selector leaves Continue only when setSelectorLocalPosition is true; otherwise
            // mCurrentMenuPoint stays at 0 while Continue is disabled.
            if (!mContinueEnabled && mCurrentMenuPoint == 0)
            {
                if (setSelectorLocalPosition)
                {
                    mCurrentMenuPoint = 1;
                    Selection.localPosition = new Vector3(0, 141, 0);
                }
            }
        }
    }

    /// <summary>
    /// Stores the state and sets a flag so that every later OnEnable reapplies it with the selector
    /// repositioned. Enabling is also applied at once, without moving the selector, while disabling
    /// waits for OnEnable.
    /// </summary>
    public void SetContinueEnabledStateWithOnEnable(bool enabled)
    {
        mContinueEnabled = enabled;
        setContinueEnabledStateOnEnable = true;
        if(enabled)
            SetContinueEnabledState(true, false);
    }

}
