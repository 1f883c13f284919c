/*
 * Flickers the required Light each frame: IntensityCurve is sampled over a looping
 * AnimationLength, then AbsoluteIntensityOffset is added and, if the grain range is valid, random
 * noise as well.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class FireLightAnimator : MonoBehaviour
{
    // Editor Fields

    public   float            AnimationLength = 1f;
    public   AnimationCurve   IntensityCurve;
    public   float            IntensityGrainMin;
    public   float            IntensityGrainMax;
    public   float            AbsoluteIntensityOffset;

    // Private Fields

    private float             mAnimationTime;
    private Light             mLight;

    // MonoBehaviour Methods

    void Start ()
    {
        mAnimationTime = 0;
        mLight         = GetComponent<Light>();
    }

    void Update ()
    {
        mAnimationTime += Time.deltaTime;

        // Subtracting keeps the overshoot: with length 1 and time 1.02, the loop resumes at 0.02.
        if (mAnimationTime > AnimationLength) mAnimationTime -= AnimationLength;

        // A grain range with min at or above max adds no noise.
        if (IntensityGrainMin < IntensityGrainMax)
        {
            mLight.intensity = IntensityCurve.Evaluate(mAnimationTime) + Random.Range(IntensityGrainMin, IntensityGrainMax) + AbsoluteIntensityOffset;
        }
        else
        {
            mLight.intensity = IntensityCurve.Evaluate(mAnimationTime) + AbsoluteIntensityOffset;
        }
    }
}
