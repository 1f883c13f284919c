/*
 * Moves a UI selector sideways between fixed slot x-positions, one step per input, with a tween
 * and an up or down sound. Init stores the positions and snaps to the start slot. Each step locks
 * input for 0.2 s through a coroutine, and SlotSelected keeps input locked until Reset.
 */
using System.Collections;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineSelector : MonoBehaviour
{
	private const float selectionDelayTime = 0.2f;
	private const float transformToSlotTime = 0.4f;
	/// <summary>
	/// An axis value counts as a move only when its magnitude exceeds 0.7. Weaker stick deflection
	/// moves nothing.
	/// </summary>
	private const float moveByJoystickInputThreshhold = 0.7f;

	private bool inputLock = false;
	private float[] slotPositions;
	private int numberOfSlots;

	public AudioSource SoundsOfSelection_Up;
	public AudioSource SoundsOfSelection_Down;

	public int CurrentSlotIndex { get; private set; }
	public bool IsSlotSelected { get; private set; } = false;

	public void Init(int startSlot, float[] slotPositions)
	{
		this.numberOfSlots = slotPositions.Length;
		this.slotPositions = slotPositions;
		Reset(startSlot);
	}

	private void OnEnable()
	{
		inputLock = false;
	}

	public void Reset(int startSlot)
	{
		SetToSlot(startSlot);
		inputLock = false;
		IsSlotSelected = false;
	}

	/// <summary>
	/// Returns true only when a step was taken, so the caller can refresh highlights. At the ends
	/// nothing moves, e.g. index 0 with negative input.
	/// </summary>
	public bool MoveSelector(float horizontal)
	{
		if (!inputLock)
		{
			if (horizontal > moveByJoystickInputThreshhold && CurrentSlotIndex < numberOfSlots - 1)
			{
				TweenToSlot(CurrentSlotIndex + 1, 1);
				return true;
			}
			if (horizontal < -moveByJoystickInputThreshhold && CurrentSlotIndex > 0)
			{
				TweenToSlot(CurrentSlotIndex - 1, -1);
				return true;
			}
		}
		return false;
	}

	public void MoveSelector(int direction)
	{
		if (!inputLock)
		{
			if (direction > 0 && CurrentSlotIndex < numberOfSlots - 1)
			{
				TweenToSlot(CurrentSlotIndex + 1, 1);
			}
			else if (direction < 0 && CurrentSlotIndex > 0)
			{
				TweenToSlot(CurrentSlotIndex - 1, -1);
			}
		}
	}

	public void TweenToSlot(int index, int _direction)
	{
		CurrentSlotIndex = index;
		transform.DOLocalMoveX(slotPositions[index], transformToSlotTime).SetEase(Ease.OutBack);
		// Any _direction other than 1 plays the down sound.
		if(_direction == 1){ SoundsOfSelection_Up.Play();}else{SoundsOfSelection_Down.Play();}
		StartCoroutine(SelectionDelay());
	}

	/// <summary>
	/// Snaps the selector without a tween, sound or lock, and keeps its y and z.
	/// </summary>
	public void SetToSlot(int index)
	{
		CurrentSlotIndex = index;
		var target = transform.localPosition;
		target.x = slotPositions[index];
		transform.localPosition = target;
	}

	public int SlotSelected()
	{
		IsSlotSelected = true;
		inputLock = true;
		return CurrentSlotIndex;
	}

	public void HideSelector(bool isHidden)
	{
		GetComponent<Image>().enabled = !isHidden;
	}

	private IEnumerator SelectionDelay()
	{
		inputLock = true;
		yield return new WaitForSeconds(selectionDelayTime);
		// Restores the lock from IsSlotSelected instead of clearing it, so a selection made during
		// the delay keeps input locked.
		inputLock = IsSlotSelected;
	}
}
