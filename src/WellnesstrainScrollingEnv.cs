/*
 * Moves this object forward along z at a speed that ramps up to MaxSpeed once StartTrain is
 * called, while two track segments can be leapfrogged ahead of each other. When z reaches the
 * bound, both segments are shifted up by an amount and this object down by the same amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WellnesstrainScrollingEnv : MonoBehaviour
{
    const float cForegroundLowerBound = 10000f;
    const float cForegroundUpperBound = 10000f;

    public float MaxSpeed;
    public float Acceleration;

    public GameObject StartArea;
    public GameObject TrainBlockCollider;

    public Transform SegmentA;
    public Transform SegmentB;

    bool mPlayerIsOnTrain;
    float mCurrentSpeed;

    #region Callbacks
    public void StartTrain()
    {
        TrainBlockCollider.SetActive(true);
        StartCoroutine(AccelerateTrain());
    }

    public void PutSegmentAToFront()
    {
        // Places SegmentA 1000 units below SegmentB on z and hides the start area;
        // PutSegmentBToFront mirrors this without touching the start area.
        SegmentA.transform.position = SegmentB.transform.position - (Vector3.forward * 1000f);

        StartArea.SetActive(false);
    }
    public void PutSegmentBToFront()
    {
        SegmentB.transform.position = SegmentA.transform.position - (Vector3.forward * 1000f);
    }    
    #endregion

    IEnumerator AccelerateTrain()
    {
        // Acceleration is per second; the last frame can push the speed slightly past MaxSpeed.
        while (mCurrentSpeed < MaxSpeed)
        {
            mCurrentSpeed += Time.deltaTime * Acceleration;
            yield return null;
        }
    }

    void Update()
    {
        transform.position += mCurrentSpeed * Time.deltaTime * Vector3.forward;

        if (transform.position.z >= cForegroundLowerBound)
        {
            // E.g. at z 10005 the offset is 9995, so this object drops to z 10 and each segment's
            // z rises by 9995.
            float offset = cForegroundUpperBound - (transform.position.z - cForegroundLowerBound);
            Vector3 offsetVec = Vector3.forward * offset;
            SegmentA.position += offsetVec;
            SegmentB.position += offsetVec;
            transform.position -= offsetVec;
        }
    }
}
