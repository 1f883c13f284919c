/*
 * Playtest overlay for annotated screenshots. The marker follows the mouse until a click outside
 * ClickCatch pins it. TakeScreenshot hides the panel for one frame and passes the annotation and
 * pinned coordinates, or -1, -1 when none are pinned, to ScreenGrabber. It then restores the panel
 * and toggles the GUI through GameConsole.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PlaytestGUI : MonoBehaviour
{
  public InputField AnnotationField;
  public RectTransform Marker;
  public int[] MarkerPosition;
  public GameObject PanelGUI;
  public RectTransform ClickCatch;

  public string Annotation = "(no annotation)";

  void OnEnable()
  {
    // Clearing the pin on each enable makes the marker follow the mouse again.
    MarkerPosition = null;
    Marker.gameObject.SetActive(true);
    AnnotationField.onEndEdit.AddListener(UpdateAnnotation);
  }

  void OnDisable()
  {
    Marker.gameObject.SetActive(false);
  }

  void Update()
  {
    if (MarkerPosition == null)
    {
      Marker.position = Input.mousePosition;
    }

    if (Input.GetMouseButtonDown(0))
    {
      if (!RectTransformUtility.RectangleContainsScreenPoint(ClickCatch, Input.mousePosition))
      {
        SetMarkerPosition();
      }
    }
  }

  void SetMarkerPosition()
  {
    Marker.position = Input.mousePosition;
    MarkerPosition = new int[2];
    // Coordinates are truncated to whole screen pixels.
    MarkerPosition[0] = (int)Marker.position.x;
    MarkerPosition[1] = (int)Marker.position.y;
  }

  void ResetMarkerPosition()
  {
    MarkerPosition = null;
  }

  void UpdateAnnotation(string text)
  {
    Annotation = text;
  }

  public void TakeScreenshot()
  {
    UpdateAnnotation(AnnotationField.text);
    StartCoroutine(TakeScreenshot_CR());
  }

  IEnumerator TakeScreenshot_CR()
  {
    PanelGUI.SetActive(false);
    // Waiting one frame lets the hidden panel drop out of the rendered image before capture.
    yield return null;

    if (MarkerPosition != null)
    {
      ScreenGrabber.instance.CaptureScreen(Annotation, MarkerPosition[0], MarkerPosition[1]);
    }
    else
    {
      ScreenGrabber.instance.CaptureScreen(Annotation, -1, -1);
    }
    yield return null;

    PanelGUI.SetActive(true);
    GameConsole.instance.TogglePlaytestGUI();
  }
}
