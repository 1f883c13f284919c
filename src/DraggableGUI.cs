/*
 * A movable window with title and content text. The drag handlers keep the window at a fixed
 * offset from the mouse, and Close raises OnClose before destroying the window's object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DraggableGUI : MonoBehaviour {
	[System.Serializable]
	public class CloseEvent : UnityEvent { }

	public Text Title;
	public GameObject Content;

	[SerializeField]
	public CloseEvent OnClose = new CloseEvent();

	Vector3 dragMouseOffset = Vector3.zero;

	public void SetTitleText(string text) {
		Title.text = text;
	}

	public void SetContentText(string text) {
		// Ignored if Content has no Text component; in that case the ContentText getter returns an
		// empty string.
		Text contentText = Content.GetComponent<Text>();
		if (contentText != null) {
			contentText.text = text;
		}
	}

	public string ContentText { 
		get {
			Text contentText = Content.GetComponent<Text>();
			if (contentText != null) {
				return contentText.text;
			}

			return string.Empty;
		} 
	}

	public void OnStartDrag() {
		// The offset is captured at drag start, so a grab 30 px right of the pivot stays 30 px
		// right instead of the window jumping.
		dragMouseOffset = Input.mousePosition - transform.position;
	}

	public void OnDrag() {
		transform.position = Input.mousePosition - dragMouseOffset;
	}

	public void Close() {
		// Listeners run before destruction, so the window still exists while they execute.
		OnClose.Invoke();
		Destroy( gameObject );
	}
}
