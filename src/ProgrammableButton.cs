/*
 * Forwards pointer clicks and hovers on this UI element as events that carry the button itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProgrammableButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    public Sprite ButtonIcon;
    public bool Enabled = true;

    public event UnityEngine.Events.UnityAction<ProgrammableButton> OnButtonPressed;
    public event UnityEngine.Events.UnityAction<ProgrammableButton> OnButtonEntered;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover is reported only while PressureInputManager.MousePosChanged is true.
        if(OnButtonEntered != null && PressureInputManager.MousePosChanged)
        {
            OnButtonEntered(this);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(OnButtonPressed != null)
        {
            OnButtonPressed(this);
        }
    }
}
