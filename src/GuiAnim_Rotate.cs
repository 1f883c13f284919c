/*
 * Spins this object forever about its local z axis, one full turn every 1/|speed| seconds,
 * direction by speed's sign; speed 0.5 gives two-second turns.
 */
using UnityEngine;
using DG.Tweening;

public class GuiAnim_Rotate : MonoBehaviour
{
    public float speed = 1f;   

    void Start()
    {
        float duration = Mathf.Abs(1.0f / speed);
        float totalRotation = Mathf.Sign(speed) * 360.0f;

        transform.DOLocalRotate(new Vector3(0, 0, totalRotation), duration, RotateMode.FastBeyond360)
                 .SetEase(Ease.Linear)
                 .SetLoops(-1);
    }
}
