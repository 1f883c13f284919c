/*
 * Slides a banner horizontally with DOTween. The first Init records the authored anchored position
 * as the shown position. It then offsets by the banner's own width, left or right, to get the
 * hidden position. Later Init calls only snap back to hidden. Show and Hide tween between the two
 * positions with different easings.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineBanner : MonoBehaviour {

    public Image Banner;

    private Vector2 showPos = Vector2.zero;
    private Vector2 hidePos = Vector2.zero;

    public int ShowDirection = 0; //0= left, 1 = right

    public void Init() {
        // Both positions still at zero marks the first call, so the measurement is taken only once
        // and does not drift on repeated calls.
        if (showPos == Vector2.zero && hidePos == Vector2.zero) {
            showPos = GetComponent<RectTransform>().anchoredPosition;
            Vector2 screenWidth = new Vector2(GetComponent<RectTransform>().rect.width, 0);
            // right
            if (ShowDirection > 0) {
                GetComponent<RectTransform>().anchoredPosition = showPos + screenWidth;
            }
            // left
            else {
                GetComponent<RectTransform>().anchoredPosition = showPos - screenWidth;
            }
            hidePos = GetComponent<RectTransform>().anchoredPosition;
        }else{
            GetComponent<RectTransform>().anchoredPosition = hidePos;
        }
    }

    public void Show() {
        GetComponent<RectTransform>().DOAnchorPos(showPos, 0.5f).SetEase(Ease.InOutQuart);
    }

    public void Hide() {
        GetComponent<RectTransform>().DOAnchorPos(hidePos, 0.5f).SetEase(Ease.InOutExpo);
    }

    public void SetImage(Sprite image) {
        Banner.sprite = image;
    }
}
