/*
 * Insets a RectTransform equally on all four edges. Awake applies the saved padding unclamped,
 * while SetPadding clamps to MinPadding..MaxPadding. For example, 80 with a range of 0..50 gives a
 * 50-unit inset.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPadding : MonoBehaviour
{
	public float MinPadding;
	public float MaxPadding;

	RectTransform mRt;

	void Awake()
	{
		mRt = GetComponent<RectTransform>();

		mRt.offsetMax = new Vector2(-SettingsData.sCurrentSettings.UIPadding, -SettingsData.sCurrentSettings.UIPadding);
		mRt.offsetMin = new Vector2(SettingsData.sCurrentSettings.UIPadding, SettingsData.sCurrentSettings.UIPadding);
	}

	public void SetPadding(float newPadding)
	{
		float newOffsetValue = Mathf.Clamp(newPadding, MinPadding, MaxPadding);
		mRt.offsetMax = new Vector2(-newOffsetValue, -newOffsetValue);
		mRt.offsetMin = new Vector2(newOffsetValue, newOffsetValue);
	}
}
