/*
 * Pushes a released tube backwards. In each physics step its velocity is set to a stored vector
 * whose backward speed starts at InitVelocity and falls by 15 per second, while its vertical speed
 * loses an extra 8 per second. One second after Start the tube becomes damageable and is killed.
 * This component removes itself once the speed reaches zero.
 */
using UnityEngine;

public class MantisTube : MonoBehaviour
{
    public float InitVelocity;

    Rigidbody mRb;
    Vector3 mVelocity;
    Damageable mDmg;
    private void Start()
    {
        mRb = GetComponent<Rigidbody>();
        mVelocity = new Vector3(mRb.velocity.x, mRb.velocity.y, -InitVelocity);

        mDmg = GetComponent<Damageable>();

        Invoke("FallApart", 1.0f);
    }

    private void FixedUpdate()
    {
        mRb.velocity = mVelocity;
    }

    private void LateUpdate()
    {
        InitVelocity -= 15f * Time.deltaTime;


        // x and y are read back from the rigidbody, so collisions and gravity still act on those
        // axes; only z is forced.
        mVelocity = new Vector3(mRb.velocity.x, mRb.velocity.y - 8f * Time.deltaTime, -InitVelocity);

        // With InitVelocity 25 this happens after about 25 / 15 ≈ 1.67 s, and the Rigidbody then
        // moves freely.
        if (InitVelocity <= 0f)
        {
            Destroy(this);
        }
    }

    private void FallApart()
    {
        if (mDmg != null)
        {
            mDmg.SetInvincible(false);
            mDmg.Die(Damageable.DamageType.unknown);
        }
    }
}
