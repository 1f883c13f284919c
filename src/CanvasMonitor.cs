/*
 * Reports the RectTransform's width through OnCanvasChanged when Unity signals a resize and the
 * width differs from the last width sent.
 */
using UnityEngine;

public class CanvasMonitor : MonoBehaviour {

    public delegate void OnCanvasChangedEvent(float resX);
    public event OnCanvasChangedEvent OnCanvasChanged;

    float oldResX = 0.0f;

    void Awake()
    {
        oldResX = 0.0f;
    }

    void OnRectTransformDimensionsChange()
    {
        if (GetComponent<RectTransform>() != null)
        {
            float newResX = GetComponent<RectTransform>().rect.width;
            if (OnCanvasChanged != null && newResX != oldResX)
            {
                OnCanvasChanged(newResX);
                // The width is stored only when a listener was notified, so widths seen with no
                // subscribers are not remembered.
                oldResX = newResX;
            }
        }
    }
}
