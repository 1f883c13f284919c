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

		float CalcCanvasWidth 	= mCanvasTransform.sizeDelta.x;
		float CalcCanvasHeight	= mCanvasTransform.sizeDelta.y;
		// Screen pixels are divided by the reference resolution and then scaled by the canvas
		// size, e.g. screen x 960 with a reference width of 1920 lands at half the canvas width.
		float CalcCanvasXPosRelative	= Camera.main.WorldToScreenPoint(FollowTarget.position).x / mCanvas.referenceResolution.x;
		float CalcCanvasYPosRelative	= Camera.main.WorldToScreenPoint(FollowTarget.position).y / mCanvas.referenceResolution.y;

		Vector3 CalculatePosition = new Vector3(CalcCanvasWidth * CalcCanvasXPosRelative, CalcCanvasYPosRelative * CalcCanvasHeight);

		mMyTransform.position = CalculatePosition;
	}

}
