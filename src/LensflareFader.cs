/*
 * Fades a LensFlare's colour from white to black as the viewing camera moves from
 * MaxFadeInDistance to DisappearDistance away. It also runs in edit mode, preferring
 * Camera.current and falling back to Camera.main.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LensflareFader : MonoBehaviour 
{
    public float MaxFadeInDistance;
    public float DisappearDistance;
    
    private LensFlare mFlare;
    private float maxFadeDistSq;
    private float disappearDistSq;

    void Awake()
    {
        mFlare = GetComponent<LensFlare>();
        // The squared limits are cached once here, so later changes to the distance fields take
        // effect only after the next Awake.
        maxFadeDistSq = MaxFadeInDistance * MaxFadeInDistance;
        disappearDistSq = DisappearDistance * DisappearDistance;
    }
    
    void Update()
    {
        UpdateFlareColor();
    }	
    
    private void UpdateFlareColor()
    {
        Camera cam = Camera.current != null ? Camera.current : Camera.main;
        if(cam != null)
        {
            // Comparing squared distance avoids a square root except inside the fade band.
            float dist = Vector3.SqrMagnitude(cam.transform.position - this.transform.position);
            if(dist < maxFadeDistSq)
            {
                mFlare.color = Color.white;
            }
            else if(dist > disappearDistSq)
            {
                mFlare.color = Color.black;
            }
            else if(dist > maxFadeDistSq)
            {
                // The square root restores the real distance, since the factor is taken between
                // the unsquared limits.
                float f = CarrotHelper.faktorAusProzentualenAnteilen(MaxFadeInDistance, DisappearDistance, Mathf.Sqrt(dist));
                mFlare.color = Color.Lerp(Color.white, Color.black, f);
            }
        }
    }
}
