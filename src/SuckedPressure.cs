/*
 * Moves this pooled object from Origin to Target as Speed advances a timer from 0 to 1, recycling
 * it when the timer reaches 1 or either transform is gone.
 */
using UnityEngine;

public class SuckedPressure : MonoBehaviour {
    [HideInInspector]
    public Transform Target;
    [HideInInspector]
    public Transform Origin;
    Vector3 lastOriginPos;
    Vector3 lastTargetPos;

    float mTimeElapsed = 0;
    public float Speed = 1.0f;

    void OnEnable()
    {
        mTimeElapsed = 0;
    }

	// Update is called once per frame
	void Update () {
        if( mTimeElapsed >= 1.0f || Origin == null || Target == null)
        {
            gameObject.Recycle();
        }

        // The last known positions keep the lerp valid during the frame in which an endpoint
        // disappears.
        if( Origin != null )
            lastOriginPos = Origin.position;

        if( Target != null )
            lastTargetPos = Target.position;
        transform.position = Vector3.Lerp(lastOriginPos, lastTargetPos, mTimeElapsed);
        mTimeElapsed += Time.deltaTime*Speed;
        mTimeElapsed = Mathf.Clamp01(mTimeElapsed);
	}
}
