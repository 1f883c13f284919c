/*
 * Drives the emission colour of this object's renderers. A frame after start it collects
 * per-renderer copies of every material with _EmissionColor, except on IgnoreObjects, and enables
 * emission on them. FlashUp sets the flash colour, which Update fades back toward DefaultColor
 * with BaseColor added on top; setting BaseColor recolours at once, and SetInvulEffect cycles
 * InvulGradient instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlashEffect : MonoBehaviour
{
    public Gradient InvulGradient;
    public float FlashMultiplicator = 1;
    public float HeatDamageColorFactor = 1;

    public Color DefaultColor;
    public Color FlashColor;
    [HideInInspector]public bool useShopMultiplicatorCurve = false;
    [HideInInspector]public AnimationCurve shopAnimationCurve;

    public Color BaseColor {
        get { return mCurrenBaseColor; }
        set { mCurrenBaseColor = value; Color color = mCurrentFlashColor + mCurrenBaseColor; SetColor(color); }
    }
    public List< GameObject > IgnoreObjects;

    private List<Material> materials = new List<Material>();
    private Color mCurrentFlashColor;
    private Color mCurrenBaseColor;
    private float mFlashLerpFactor = 1;
    private float currentFlashSpeed = 2;
    private Coroutine mInvulRoutine;

    private IEnumerator Start()
    {
        // Waiting one frame lets renderers added during the first frame be included.
        yield return null;

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++) {
            if (IgnoreObjects == null || !IgnoreObjects.Contains(renderers[rendererIndex].gameObject))
			{
                for (int materialIndex = 0; materialIndex < renderers[rendererIndex].sharedMaterials.Length; materialIndex++) {
                    // Checking sharedMaterials avoids copying slots without the property; reading
                    // renderer.materials then yields per-renderer instances, so tinting never
                    // touches the shared asset, and FlashEffectCleanup destroys those instances
                    // with the object.
                    if (renderers[rendererIndex].sharedMaterials[materialIndex] != null && renderers[rendererIndex].sharedMaterials[materialIndex].HasProperty("_EmissionColor")) {
                        //Add cleanup script: Delete new renderer.material's when set game object is destroyed
                        renderers[rendererIndex].gameObject.AddComponent< FlashEffectCleanup>();

                        materials.Add(renderers[rendererIndex].materials[materialIndex]);
                    }
                }
            }
        }

        for (int j = 0; j < materials.Count; j++)
        {
			if(materials[j] == null)
			{
				continue;
			}
			materials[j].EnableKeyword("_EMISSION");
        }
    }

    void Update()
    {
        if (mCurrentFlashColor != DefaultColor && Time.timeScale > 0)
        {
            // At the default speed 2 the factor goes from 0 to 1 in half a second.
            mFlashLerpFactor += Time.deltaTime * currentFlashSpeed;
            mFlashLerpFactor = Mathf.Clamp01(mFlashLerpFactor);

            Color newColor; 
            if(useShopMultiplicatorCurve){
                // The shop curve, clamped to 0..1, reshapes the fade progress.
                newColor = Color.Lerp(mCurrentFlashColor, DefaultColor, Mathf.Clamp(shopAnimationCurve.Evaluate(mFlashLerpFactor), 0,1)) * FlashMultiplicator;
            }
            else{
                // The lerp starts from the current flash colour, not FlashColor, so each write
                // closes a further share of the remaining gap.
                newColor = Color.Lerp(mCurrentFlashColor, DefaultColor, mFlashLerpFactor) * FlashMultiplicator;
            }

			// Materials are only written when the summed RGBA change exceeds 0.1: 0.03 per channel
			// (0.12) is applied, 0.02 (0.08) is not; since mCurrentFlashColor only moves when
			// written, small steps add up until they pass.
			if(Mathf.Abs(newColor.r - mCurrentFlashColor.r) + Mathf.Abs(newColor.g - mCurrentFlashColor.g) + Mathf.Abs(newColor.b - mCurrentFlashColor.b) + Mathf.Abs(newColor.a - mCurrentFlashColor.a) > MAX_COLOR_DELTA)
			{
	            mCurrentFlashColor = newColor;
	            SetColor(mCurrentFlashColor + mCurrenBaseColor);
	        }
        }
    }
    /// <summary>
    /// Picks up emissive materials of renderers attached since Start, skipping instances already
    /// listed; unlike Start it adds no FlashEffectCleanup and does not enable _EMISSION.
    /// </summary>
    public void updateParts()
    {
        Renderer[] newRenderers = GetComponentsInChildren<Renderer>();
        for (int rendererIndex = 0; rendererIndex < newRenderers.Length; rendererIndex++)
        {
            if (IgnoreObjects == null || !IgnoreObjects.Contains(newRenderers[rendererIndex].gameObject))
            {
                for (int materialIndex = 0; materialIndex < newRenderers[rendererIndex].sharedMaterials.Length; materialIndex++)
                {
                    if (newRenderers[rendererIndex].sharedMaterials[materialIndex] != null && newRenderers[rendererIndex].sharedMaterials[materialIndex].HasProperty("_EmissionColor") && !materials.Contains(newRenderers[rendererIndex].materials[materialIndex]))
                    {
                        materials.Add(newRenderers[rendererIndex].materials[materialIndex]);
                    }
                }
            }
        }
    }

    private void OnDisable()
    {
        StopFlashing();
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        // Each enable, pooled ones included, starts with no flash and no base tint.
        mFlashLerpFactor = 0;
        mCurrentFlashColor = DefaultColor;
        mCurrenBaseColor = DefaultColor;
        StopFlashing();
    }

    public void FlashUp(float flashSpeed = 2)
    {
        // Materials are reset first; Update then fades from FlashColor, starting at factor 0.
        StopFlashing();

        mCurrentFlashColor = FlashColor;
        currentFlashSpeed = flashSpeed;
        mFlashLerpFactor = 0;
    }

    public void SetInvulEffect(bool active)
    {
        // Stopping the old routine first means at most one gradient cycle runs.
        if (mInvulRoutine != null)
        {
            StopCoroutine(mInvulRoutine);
            mInvulRoutine = null;
        }
        StopFlashing();

        if (active)
        {
            mInvulRoutine = StartCoroutine(InvulEffect_CR());
        }
    }

    private IEnumerator InvulEffect_CR()
    {
        float t = 0;
        while(true) {
            // t wraps within 0..1, so the gradient repeats three times a second.
            t += Time.deltaTime * 3f;
            if (t > 1)
                t -= 1;

            Color color = InvulGradient.Evaluate(t);
            SetColor(color);

            yield return null;
        }
    }

    public void StopFlashing()
    {
        // Writes DefaultColor to the materials only; the stored flash and base colours stay, so
        // the next Update step or BaseColor set can tint them again.
        if (materials != null && materials.Count > 0)
        {
            for (int materialIndex = 0; materialIndex < materials.Count; materialIndex++)
            {
				if(materials[materialIndex] == null)
				{
					continue;
				}
				materials[materialIndex].SetColor("_EmissionColor", DefaultColor);
            }
        }
    }

    private void SetColor(Color c)
    {
        if (materials == null || materials.Count == 0)
        {
            return;
        }

        for (int i = 0; i < materials.Count; i++)
        {
			if(materials[i] == null)
			{
				continue;
			}
			materials[i].SetColor("_EmissionColor", c);
        }
    }

	#region define
	private const float MAX_COLOR_DELTA = 0.1f;
	#endregion
}
