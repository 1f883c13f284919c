/*
 * Steps a mouse speed between mMinMouseSpeed and mMaxMouseSpeed and shows it as the fill of
 * RampDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseSensitivitySetting : AbstractSetting
{
	public float mMaxMouseSpeed = 2.0f;
	public float mMinMouseSpeed = 0.2f;
	public Image RampDisplay;

	private float mMouseSpeed = 2.0f;
	private float mSpeedIncrement;

	void Awake()
	{
		mSelectionDelayTime = 0.1f;
		// Fifteen steps span the range. With the defaults, (2.0 - 0.2) / 15 = 0.12, so one
		// PreviousSetting from the starting 2.0 gives 1.88.
		mSpeedIncrement = (mMaxMouseSpeed - mMinMouseSpeed) / 15.0f;
		RampDisplay.fillAmount = CarrotHelper.faktorAusProzentualenAnteilen(mMinMouseSpeed, mMaxMouseSpeed, mMouseSpeed);
	}

	public override void NextSetting()
	{
		if (!mLock)
		{
			mMouseSpeed += mSpeedIncrement;
			// Clamping stops the value at the ends, so another step up at 2.0 stays at 2.0.
			mMouseSpeed = Mathf.Clamp(mMouseSpeed, mMinMouseSpeed, mMaxMouseSpeed);
			RampDisplay.fillAmount = CarrotHelper.faktorAusProzentualenAnteilen(mMinMouseSpeed, mMaxMouseSpeed, mMouseSpeed);
			StartCoroutine(SelectionDelay());
		}
	}

	public override void PreviousSetting()
	{
		if (!mLock)
		{
			mMouseSpeed -= mSpeedIncrement;
			mMouseSpeed = Mathf.Clamp(mMouseSpeed, mMinMouseSpeed, mMaxMouseSpeed);
			RampDisplay.fillAmount = CarrotHelper.faktorAusProzentualenAnteilen(mMinMouseSpeed, mMaxMouseSpeed, mMouseSpeed);
			StartCoroutine(SelectionDelay());
		}
	}
}
