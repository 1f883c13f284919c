using UnityEngine;
using UnityEngine.UI;

public class FollowingUI : MonoBehaviour 
{
	public Transform FollowTarget;
	RectTransform mCanvasTransform;
	CanvasScaler mCanvas;
	RectTransform mMyTransform;

	void Start () 
	{
		// The parent must be the canvas, carrying both a RectTransform and a CanvasScaler.
		mCanvasTransform = transform.parent.GetComponent<RectTransform>();
		mCanvas = mCanvasTransform.GetComponent<CanvasScaler>();
		mMyTransform = GetComponent<RectTransform>();
	}

	void Update()
	{
		// The label removes itself once its target is destroyed.
		if (FollowTarget == null)
		{
			Destroy(gameObject);
			return;
		}

		// On the console's screen-space overlay canvas a RectTransform's world position is in screen
		// pixels, whatever the canvas scaler's reference resolution or scale factor.
		Vector3 ScreenPosition = Camera.main.WorldToScreenPoint(FollowTarget.position);
		Vector3 CalculatePosition = new Vector3(ScreenPosition.x, ScreenPosition.y);

		mMyTransform.position = CalculatePosition;
	}

}
