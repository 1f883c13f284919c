/*
 * An in-game pause menu with a selection marker that moves between entries. Awake and OnEnable
 * gray out unavailable entries and remove them from MenuPoints: resume after a finish or death,
 * back-to-shop on level 0 outside Freeplay, and difficulty on easy or in Endless mode.
 * MoveSelectorUp and MoveSelectorDown wrap around the remaining entries and animate the marker
 * with a coroutine that blocks further moves until it arrives. Update measures real time between
 * frames so the animation runs while the game is paused. The static Open property raises its
 * delegates on every assignment.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using DG.Tweening;

/****
 * 
 * GameMenu shows the in-game menu, in which the player can resume, 
 * change the difficulty or go back to the shop. 
 * 
 * ****/

public class GameMenu : MonoBehaviour
{
	public delegate void GameMenueOpenDelegate();

	public delegate void GameMenueCloseDelegate();

	public static GameMenu instance;

	/// <summary>
	/// Static backing for Open; the confirmation panel ignores its buttons while it is true.
	/// </summary>
	private static bool open;

	public static GameMenueOpenDelegate OnGameMenueOpen;

	public static GameMenueCloseDelegate OnGameMenueClose;

	/// <summary>
	/// Index into MenuPoints; reset to 0 whenever an entry is removed.
	/// </summary>
	private int mCurrentMenuPoint;

	/// <summary>
	/// True while the marker is moving; setFocus stores the inverse of its argument.
	/// </summary>
	private bool mLock;

	public float SelectionAnimationTime = 0.3f;

	public RectTransform Selection;

	public GameObject resumeButton;
	public GameObject backToShopButton;
	public GameObject difficultyButton;

	public RectTransform[] MenuPoints;

	private RectTransform oldTarget;

	/// <summary>
	/// Real seconds between the last two Updates, used as the step time in MoveSelectionToTarget.
	/// </summary>
	float mDeltaT;
	float mPreviousTime;

	public static bool Open
	{
		get
		{
			return open;
		}
		set
		{
			// Delegates fire on every assignment, even when the value is unchanged.
			open = value;
			if (OnGameMenueOpen != null && open)
				OnGameMenueOpen();
			if (OnGameMenueClose != null && !open)
				OnGameMenueClose();
		}
	}

	public bool resumeAvailable { get; private set; }

	public bool difficultyAvailable { get; private set; }

	public bool backToShopAvailable { get; private set; }

	void Awake()
	{
		instance = this;

		resumeAvailable = true;

		// Back-to-shop is allowed past level 0 or in Freeplay; otherwise the flag stays false and
		// the entry is removed.
		if (GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileCurrentLevel() > 0 ||
			GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Freeplay)
		{
			backToShopAvailable = true;
		}

		if (!backToShopAvailable)
		{
			DisableButton(backToShopButton);
		}
	}

	void OnEnable()
	{
		setFocus(true);
		// Resume is removed once the track is finished, both players are dead, or a death cam runs
		// while not both players are alive.
		if (PlayerInformation.FinishedTrack || PlayerInformation.BothPlayersDead ||
			(!PlayerInformation.BothPlayersAlive && PlayerInformation.DeathCamInProgress))
		{
			DisableButton(resumeButton);
			resumeAvailable = false;
		}

		// Recomputed on each enable.
		difficultyAvailable = LevelInfo.Instance.Difficulty != LevelInfo.DifficultySetting.easy &&
			GenericSingletonBehaviour<GameManager>.Instance.CurrentMode != GameMode.EndlessMode;
		if (!difficultyAvailable)
		{
			DisableButton(difficultyButton);
		}
	}

	/// <summary>
	/// Removes the button from MenuPoints, so indices shift; mCurrentMenuPoint is reset to the
	/// first entry, where the selector is placed.
	/// </summary>
	public void DisableButton(GameObject button)
	{
		int index = -1;
		for (int i = 0; i < MenuPoints.Length; i++)
		{
			if (MenuPoints[i].gameObject == button)
			{
				index = i;
				break;
			}
		}
		// A button that is not among MenuPoints is ignored.
		if (index == -1)
		{
			return;
		}

		RectTransform menuPoint = MenuPoints[index];
		var list = new System.Collections.Generic.List<RectTransform>(MenuPoints);
		list.Remove(menuPoint);
		MenuPoints = list.ToArray();
		mCurrentMenuPoint = 0;
		menuPoint.GetComponent<Text>().color = Color.gray;
		Selection.position = MenuPoints[0].position;
	}

	void Update()
	{
        // realtimeSinceStartup ignores timeScale, so the marker keeps moving while the game is
        // paused.
        mDeltaT = Time.realtimeSinceStartup - mPreviousTime;
        mPreviousTime = Time.realtimeSinceStartup;
    }

	public bool MoveSelectorDown()
	{
		if (isInFoucs() && this.isActiveAndEnabled && gameObject.activeInHierarchy)
		{
			int newIdx = mCurrentMenuPoint + 1;
			// Wraps to the top; with 3 entries, moving down from index 2 goes to 0.
			if (newIdx > MenuPoints.Length - 1)
			{
				newIdx = 0;
			}

			// Equal only when a single entry remains; then nothing moves and false is returned.
			if (newIdx != mCurrentMenuPoint)
			{
				WobbleSelection();
				PlayMenuePlaySelectSound();

				StartCoroutine(MoveSelectionToTarget(MenuPoints[newIdx]));
				mCurrentMenuPoint = newIdx;
				return true;
			}
		}
		return false;
	}

	void WobbleSelection()
	{
		Selection.DOKill();
		Selection.localScale = Vector3.one;
		// Squashes to 0.8 by 1.2 over 0.1 s and then springs back; SetUpdate(true) runs both
		// tweens on unscaled time.
		Selection.DOScale(new Vector3(0.8f, 1.2f, 1f), 0.1f).OnComplete(() =>
		{
			Selection.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);
		}).SetUpdate(true);
	}

	public bool MoveSelectorUp()
	{
		if (isInFoucs() && this.isActiveAndEnabled && gameObject.activeInHierarchy)
		{
			int newIdx = mCurrentMenuPoint - 1;
			if (newIdx < 0)
			{
				newIdx = MenuPoints.Length - 1;
			}

			if (newIdx != mCurrentMenuPoint)
			{
				WobbleSelection();
				PlayMenuePlaySelectSound();

				StartCoroutine(MoveSelectionToTarget(MenuPoints[newIdx]));
				mCurrentMenuPoint = newIdx;
				return true;
			}
		}
		return false;
	}

	private IEnumerator MoveSelectionToTarget(RectTransform target)
	{
		setFocus(false);

		Vector3 targetPos = target.position;
		float distance = targetPos.y - Selection.position.y;
		// With a distance of 90 and SelectionAnimationTime 0.3, the marker moves 300 units per
		// real second and arrives after about 0.3 s.
		float posIncrementPerSecond = distance / SelectionAnimationTime;
		// Stops once the marker passes the target in its starting direction, then snaps to it; a
		// zero distance skips the loop.
		while ((distance > 0 && target.position.y - Selection.position.y > 0)
			|| (distance < 0 && target.position.y - Selection.position.y < 0))
		{
			Selection.position = new Vector3(Selection.position.x, Selection.position.y + posIncrementPerSecond * mDeltaT, Selection.position.z);
			yield return null;
		}
		Selection.position = target.position;

		setFocus(true);

		yield return null;
	}

	public void setFocus(bool _lock)
	{
		// The argument is inverted: setFocus(true) allows moves, and setFocus(false) blocks them.
		mLock = !_lock;
	}

	public bool isInFoucs()
	{
		return !mLock;
	}

	public string CurrentMenuPoint
	{
		get
		{
			// Returns the GameObject name of the selected entry.
			return MenuPoints[mCurrentMenuPoint].name;
		}
	}

	public void JumpToSelection(RectTransform target)
	{
		// A target not among MenuPoints changes nothing. StopAllCoroutines cancels a running move
		// before its setFocus(true), and the new move restores focus when it arrives.
		for (int i = 0; i < MenuPoints.Length; i++)
		{
			if (target == MenuPoints[i])
			{
				mCurrentMenuPoint = i;
				// Wobbles only when the target differs from the last jumped-to target.
				if ((target != oldTarget))
				{
					WobbleSelection();
					oldTarget = target;
				}

				StopAllCoroutines();
				PlayMenuePlaySelectSound();
				StartCoroutine(MoveSelectionToTarget(MenuPoints[i]));
				break;
			}
		}
	}

	private void PlayMenuePlaySelectSound()
	{
		// The select sound plays only when a MenuSoundPlayer instance exists.
		if (MenuSoundPlayer.instance)
		{
			MenuSoundPlayer.instance.PlaySelect();
		}
	}
}
