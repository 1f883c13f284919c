/*
 * Resets a log child to its start pose on enable, hides it as kinematic, shows the projector
 * object, and schedules DropLog after LogDropTime seconds. The falling coroutine then lowers the
 * log each frame until its local height reaches ImpactHeight, and LogHit hands the log to physics,
 * pushes it, spawns the impact effect and detaches both objects. Decay runs DecayTimeAfterHit
 * seconds later, reattaches the log, makes it kinematic again and recycles this object, so the
 * next enable starts from the same pose.
 */
using UnityEngine;
using System.Collections;

public class MantisLogImpact : MonoBehaviour
{
    public float LogDropTime;
    public float Speed;
    public float ImpactHeight;
    public float DecayTimeAfterHit;

    public GameObject Log;
    public GameObject ImpactPrefab;
    public GameObject ProjectorObject;

    public Vector3 LogStartLocalPos;

    private void OnEnable()
    {
        Log.transform.localPosition = LogStartLocalPos;
        // The rotation is set together with the position so that every reuse starts in the same
        // orientation, whatever physics did to the log last time.
        Log.transform.localRotation = Quaternion.Euler(-90, 0, 0);

        var logrb = Log.GetComponent<Rigidbody>();
        logrb.isKinematic = true;
        Log.SetActive(false);

        ProjectorObject.SetActive(true);
        Invoke("DropLog", LogDropTime);
    }
    private void OnDisable()
    {
        // Cancels a drop that OnEnable scheduled and that has not fired yet, so the next enable
        // starts a fresh timer.
        CancelInvoke("DropLog");
    }

    private void DropLog()
    {
        StartCoroutine(FallingLog_CR());
    }
    private IEnumerator FallingLog_CR()
    {
        Log.SetActive(true);

        // Motion is frame-rate independent: with Speed 30 the log drops 30 local units per second.
        // The loop ends on the first frame the height is at or below ImpactHeight, so it can
        // overshoot by one frame's step.
        while (Log.transform.localPosition.y > ImpactHeight)
        {
            float height = Log.transform.localPosition.y;
            // When the height is under 20 don't show the projector
            if (height < 20)
            {
                ProjectorObject.SetActive(false);
            }

            Log.transform.localPosition += Vector3.down * Time.deltaTime * Speed;
            yield return null;
        }

        LogHit();
    }

    private void LogHit()
    {
        var logrb = Log.GetComponent<Rigidbody>();
        var logcol = Log.GetComponent<Collider>();
        logrb.isKinematic = false;

        // The second argument is a world-space point, so the spin this impulse adds depends on
        // where the log sits relative to that point.
        logrb.AddForceAtPosition(Vector3.forward * -10f, Vector3.up * 15f, ForceMode.Impulse);

        logcol.enabled = true;

        ImpactPrefab.Spawn(transform.position);

        Invoke("Decay", DecayTimeAfterHit);

        // Passing true keeps world positions, so both objects stay where they are but stop
        // following the moving parent.
        transform.SetParent(null, true);
        Log.transform.SetParent(null, true);
    }

    private void Decay()
    {
        // The log is reattached before recycling so it goes back to the pool with this object, and
        // the fixed local offset puts it in a known place.
        Log.transform.SetParent(transform, true);
        Log.transform.localPosition = new Vector3(0f, 8.2f, 0f);

        var logrb = Log.GetComponent<Rigidbody>();
        var logcol = Log.GetComponent<Collider>();
        logrb.isKinematic = true;
        logcol.enabled = false;

        gameObject.Recycle();
    }
}
