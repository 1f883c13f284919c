/*
 * Pushes rigidbodies along this trigger's forward axis every frame while they are in a tracking
 * list. Bodies join the list when they enter the trigger (unless ExitTriggerOnly is set) or
 * through PushPredefinedObjects. They leave it on trigger exit or once they are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PushForceArea : MonoBehaviour {
    public float ForceFactor = 0;
    public bool ExitTriggerOnly = false;
    public List<Rigidbody> PredefinedObjects;
    public float AquamotortubeForceReduction = 0.2f;

    List<Rigidbody> mAffectedObj = new List<Rigidbody>();

    private void OnTriggerEnter(Collider other) {
        if( !ExitTriggerOnly ) {
            Rigidbody rb = CarrotHelper.TryToGetRigidbody(other);
            if( rb != null && !mAffectedObj.Contains(rb) )
            {
                mAffectedObj.Add(rb);
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        Rigidbody rb = CarrotHelper.TryToGetRigidbody(other);
        if( rb != null && mAffectedObj.Contains(rb) )
        {
            mAffectedObj.Remove(rb);
		}
    }

    // Update is called once per frame
    void Update () {
            // The loop runs backwards so that RemoveAt on destroyed bodies does not skip the next
            // entry.
            for( int i = mAffectedObj.Count - 1; i >= 0; --i)
            {
                if( mAffectedObj[i] == null )
                {
                    mAffectedObj.RemoveAt(i);
                }
                else
                {
                    // An impulse scaled by deltaTime and 35 gives a push independent of frame
                    // rate; bodies whose name contains that text get only
                    // AquamotortubeForceReduction of it (0.2 by default).
                    if (mAffectedObj[i].gameObject.name.Contains("aquamotortube"))
                        mAffectedObj[i].AddForce(transform.forward * ForceFactor * Time.deltaTime * 35.0f * AquamotortubeForceReduction, ForceMode.Impulse);
                    else
                        mAffectedObj[i].AddForce(transform.forward * ForceFactor * Time.deltaTime * 35.0f, ForceMode.Impulse);
                }
            }
    }

    public void PushPredefinedObjects() {
        // Clearing the list afterwards means a second call adds nothing.
        mAffectedObj.AddRange(PredefinedObjects);
        PredefinedObjects.Clear();
    }
}
