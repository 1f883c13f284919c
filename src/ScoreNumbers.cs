/*
 * Floating score popup that rises in front of the camera. SetText writes "score X combo", with the
 * combo sized by its share of the max combo meter. Update then drifts the text upward and tints it
 * along ColorCylce. Halfway through DecayTime it fires the flip-merge animation, whose event calls
 * mergeScoreAndCombo to show the product, and after DecayTime the object is handed back through
 * Recycle. SetText has to run before the merge, because the merge reads the stored values and the
 * base font size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Globalization;

public class ScoreNumbers : MonoBehaviour
{
    public Gradient ColorCylce;
    public float AscensionSpeed = 2.4f;
    public float DecayTime = 1.7f;
    /// <summary>
    /// Seconds since enable; OnEnable resets it, so a reused object starts its tint and merge
    /// timing over.
    /// </summary>
    private float mLifeTime;

    public float maxSizeComboMultiplierFactor = 1.4f;
    public float ComboFontSizeScale = 0.8f;
    public float ComboScoreFontScale = 1.25f;

    public int BigScore = 5000;
    public float BigScoreFontSizeScale = 1.5f;
    public float BigScoreGrowFactor = 2.5f;

    public TextMeshPro textMeshPro;
    public Animator Anim_flipMerge;
    Transform mCameraTransform;
    /// <summary>
    /// Limits the merge trigger to one firing per life.
    /// </summary>
    bool mergedToCombinedScoreText = false;

    float mComboDisplayed;
    float mScoreDisplayed;

    float mFontComboSizeMin;
    float mFontComboSizeMax;

    public void SetText(float combo, float score)
    {
        if (textMeshPro == null) {
            textMeshPro = GetComponent<TextMeshPro>();
        }
        textMeshPro.isOverlay = true;

        if (Anim_flipMerge == null) {
            Anim_flipMerge = GetComponent<Animator>();
        }

        mComboDisplayed = combo;
        mScoreDisplayed = score;

        // The base size is read from the component's current font size on each call.
        mFontComboSizeMin = textMeshPro.fontSize;
        mFontComboSizeMax = mFontComboSizeMin * maxSizeComboMultiplierFactor;
        // Example: base 10 gives a max of 14; a combo at half the max meter lerps to 12 and scales
        // by 0.8 to 9.6, written as <size=9.60>.
        float comboFontSize = calculatePercToMaxCombo(combo) * ComboFontSizeScale;
        // The invariant culture keeps a '.' decimal point in the size tag in every locale.
        string text = score +
            " X <size=" + comboFontSize.ToString("0.00", CultureInfo.InvariantCulture) +
            "><color=#F4F95F>" + combo + "</color></size>";
        textMeshPro.text = text;
    }

    float calculatePercToMaxCombo(float combo)
    {
        return mFontComboSizeMin + (mFontComboSizeMax - mFontComboSizeMin) * (combo / PlayerInformation.getMaxComboMeter());
    }

    void OnEnable()
    {
        StartCoroutine(AttatchToCamera());
        // Invoke runs on scaled time, like the deltaTime used in Update, so lifetime and removal
        // stay in step.
        Invoke("Decay", DecayTime);
        mLifeTime = 0;
        mergedToCombinedScoreText = false;
    }

    IEnumerator AttatchToCamera()
    {
        // Parenting waits one frame; worldPositionStays true keeps the popup where it spawned, and
        // it follows the camera from then on.
        yield return null;
        mCameraTransform = FollowTargetCamera.instance.transform;
        transform.SetParent(mCameraTransform, true);
    }

    void Update()
    {
        mLifeTime += Time.deltaTime;
        // Goes from 0 at enable to 1 at removal.
        float colorCycleRange = mLifeTime / DecayTime;
        textMeshPro.color = ColorCylce.Evaluate(colorCycleRange);

        transform.localPosition += Vector3.up * Time.deltaTime * AscensionSpeed;

        if (!mergedToCombinedScoreText && mLifeTime > DecayTime*0.5f) {
            mergedToCombinedScoreText = true;
            Anim_flipMerge.SetTrigger("TriggerFlipMerge");
        }
    }

    //called from animation
    public void mergeScoreAndCombo()
    {
        float currentfontSize = mFontComboSizeMin;
        // Example with base 10: 1000 x 3 = 3000 is under 5000, giving size 12.5; 2000 x 5 = 10000
        // gives 10 x 1.5 + 10000 / 5000 x 2.5 = 20, shown in green.
        if (mScoreDisplayed*mComboDisplayed < BigScore) {
            string text = "<size=" +
                (currentfontSize * ComboScoreFontScale).ToString("0.00", CultureInfo.InvariantCulture) + ">" +
                mScoreDisplayed * mComboDisplayed + " </size >";
            textMeshPro.text = text;
        } else {
            string text = "<size=" +
                (currentfontSize * BigScoreFontSizeScale + mScoreDisplayed * mComboDisplayed / BigScore * BigScoreGrowFactor)
                .ToString("0.00", CultureInfo.InvariantCulture) + "><color=#00ff00>" +
                (mScoreDisplayed * mComboDisplayed) + " </color></size >";
            textMeshPro.text = text;
        }
    }

    void Decay()
    {
        gameObject.Recycle();
    }
}
