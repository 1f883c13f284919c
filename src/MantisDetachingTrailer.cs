/*
 * Keeps a rigidbody moving at -Parent.Speed along Z until Detatch is called. After that, the speed
 * is scaled each frame by TrailerSpeedOverTime, evaluated at the time since detaching.
 */
using UnityEngine;

public class MantisDetachingTrailer : MonoBehaviour
{
    public MantisMain Parent;
    public AnimationCurve TrailerSpeedOverTime;

    public AudioSource DetachSound;
    private Rigidbody mRb;
    private float mTimeSinceDetached;
    private bool mDetatched;

    private void Awake()
    {
        mTimeSinceDetached = 0f;
        mRb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        if (mDetatched)
        {
            float t = TrailerSpeedOverTime.Evaluate(mTimeSinceDetached);
            mRb.velocity = -Parent.Speed * t * Vector3.forward;

            mTimeSinceDetached += Time.deltaTime;

            // Once the curve reaches zero or below, the trailer gets drag 3 and this component
            // removes itself, leaving the rigidbody to physics.
            if (t <= 0f)
            {
                mRb.drag = 3f;
                Destroy(this);
            }
        }
        else
        {
            mRb.velocity = -Parent.Speed * Vector3.forward;
        }
    }

    public void Detatch()
    {
        mDetatched = true;
        DetachSound.Play();
    }
}
