/*
 * Slides the object along -Z starting at 25 units/s and slowing by 35 units/s², stopping after
 * about 0.7 s and 8.9 units.
 */
using UnityEngine;

public class MantisDetachedRamp : MonoBehaviour
{
    float mInitialVelocity = 25f;

    private void Update()
    {
        if (mInitialVelocity <= 0)
        {
            Destroy(this);
        }

        transform.position -= Vector3.forward * mInitialVelocity * Time.deltaTime;
        mInitialVelocity -= Time.deltaTime * 35f;
    }
}
