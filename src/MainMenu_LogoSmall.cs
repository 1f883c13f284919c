/*
 * Moves the small logo whenever the watched canvas reports a change. Widths above 2400 place it at
 * x -520 and all other widths at x -220, with y 130 in both cases. It subscribes in OnEnable and
 * unsubscribes in OnDisable, so a disabled logo gets no updates.
 */
using UnityEngine;

public class MainMenu_LogoSmall : MonoBehaviour
{
    public CanvasMonitor CanvasToMonitor;

    private void OnEnable()
    {
        CanvasToMonitor.OnCanvasChanged += OnCanvasChanged;
    }

    private void OnDisable()
    {
        CanvasToMonitor.OnCanvasChanged -= OnCanvasChanged;
    }

    private void OnCanvasChanged(float _resX)
    {
        if (_resX > 2400)
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(-520, 130);
        }
        else
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(-220, 130);
        }
    }
}
