/*
 * Carries a Selectable's disabled look to every Graphic beneath it. Setting interactable updates
 * the Selectable and recolors all child graphics. The SetInteractable extension goes through this
 * component when one is present, and otherwise sets the Selectable directly.
 */
using UnityEngine;
using UnityEngine.UI;

/******
 * 
 * Used to give all graphics in a level a disabled color instead of just the parent button
 * 
 * ****/

[RequireComponent(typeof(Selectable))]
public class GUIInteractableProbagator : MonoBehaviour {

	public Color enabledColor;
	public Color disabledColor;

	public bool interactable {
		get {
			Selectable selectable = GetComponent<Selectable>();
			// Reading returns false when there is no Selectable.
			return selectable != null && selectable.interactable;
		}
		set {
			Selectable selectable = GetComponent<Selectable>();
			selectable.interactable = value;

			// Includes graphics on this object itself and, by default, only active children.
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			foreach(Graphic child in graphics) {
				child.color = value == false ? disabledColor : enabledColor;
			}
		}
	}
}


public static class SelectableExtension
{
	public static void SetInteractable(this Selectable s, bool interactable) {
		GUIInteractableProbagator ip = s.GetComponent<GUIInteractableProbagator>();
		if (ip != null) {
			ip.interactable = interactable;
		} else {
			s.interactable = interactable;
		}
	}
}
