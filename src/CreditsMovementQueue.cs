/*
 * Sends the queue's child objects one after another along its forward axis, each wobbling in
 * rotation as it moves. Start pools every child as inactive and launches the first. Update
 * launches a random inactive child every TimeBetweenStarts plus up to TimeVariability seconds,
 * moves each active one, and returns it to the pool once it has covered RemoveAfterXMeters.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreditsMovementQueue : MonoBehaviour
{
    public float TimeBetweenStarts = 2f;

    public float TimeVariability = 1f;

    public float MovementSpeed = 2f;

    public float RemoveAfterXMeters = 10f;

    public float xBobbingFrequency = 1f;

    public float xBobbingAmplitude = 10f;

    public float yBobbingFrequency = 1f;

    public float yBobbingAmplitude = 10f;

    public float zBobbingFrequency = 1f;

    public float zBobbingAmplitude = 10f;

    private float MovePercentPerSecond;

    private float NextStart;

    private List<MovingObject> activeObjects = new List<MovingObject>();

    private List<MovingObject> inactiveObjects = new List<MovingObject>();

    private void Start()
    {
        // Fraction of the path covered per second: a speed of 2 over 10 m gives 0.2, so each trip
        // takes 5 seconds.
        MovePercentPerSecond = MovementSpeed / RemoveAfterXMeters;
        for (int i = 0; i < base.transform.childCount; i++)
        {
            inactiveObjects.Add(new MovingObject
            {
                ObjectTransform = base.transform.GetChild(i),
                StartRotation = base.transform.GetChild(i).rotation
            });
        }

        // The first child launches at once instead of a random one.
        StartNewObject(0);
        NextStart = Time.time + TimeBetweenStarts;
    }

    private void Update()
    {
        if (Time.time > NextStart)
        {
            StartNewObject();
            NextStart = Time.time + TimeBetweenStarts + TimeVariability * Random.value;
        }

        // Iterates backwards so that RemoveAt does not skip the next entry.
        for (int num = activeObjects.Count - 1; num >= 0; num--)
        {
            MovingObject movingObject = activeObjects[num];
            movingObject.xBobbingPhase += xBobbingFrequency * Time.deltaTime;
            movingObject.yBobbingPhase += yBobbingFrequency * Time.deltaTime;
            movingObject.zBobbingPhase += zBobbingFrequency * Time.deltaTime;
            movingObject.Progress += Time.deltaTime * MovePercentPerSecond;
            if (movingObject.Progress < 1f)
            {
                movingObject.ObjectTransform.position = base.transform.position + base.transform.forward * movingObject.Progress * RemoveAfterXMeters;
                movingObject.ObjectTransform.rotation = movingObject.StartRotation;
                // Each axis adds a sine wobble in degrees on top of the starting rotation. The
                // phases grow by frequency times elapsed time and are never reset, so a reused
                // object continues its wobble from where it stopped.
                movingObject.ObjectTransform.rotation *= Quaternion.Euler(Mathf.Sin(movingObject.xBobbingPhase) * xBobbingAmplitude, Mathf.Sin(movingObject.yBobbingPhase) * yBobbingAmplitude, Mathf.Sin(movingObject.zBobbingPhase) * zBobbingAmplitude);
            }
            else
            {
                // A finished object stays at its last position until it is relaunched; Progress
                // then restarts at 0.
                inactiveObjects.Add(movingObject);
                activeObjects.RemoveAt(num);
            }
        }
    }

    private void StartNewObject(int index = -1)
    {
        // With the defaults (5 s trips and a new start every 2 to 3 s), up to three objects are
        // active at once, so fewer children than that will run the pool dry.
        if (inactiveObjects.Count == 0)
        {
            Debug.LogError("[CreditsMovementQueue] Wanted to start a new moving object, but there are none left!");
            return;
        }

        if (index == -1)
        {
            index = Random.Range(0, inactiveObjects.Count);
        }

        MovingObject movingObject = inactiveObjects[index];
        movingObject.Progress = 0f;
        activeObjects.Add(movingObject);
        inactiveObjects.RemoveAt(index);
    }

    /// <summary>
    /// This is a class, so changes made through a local variable in Update alter the pooled entry
    /// itself.
    /// </summary>
    private class MovingObject
    {
        public Transform ObjectTransform;
        public Quaternion StartRotation;
        public float Progress;
        public float xBobbingPhase;
        public float yBobbingPhase;
        public float zBobbingPhase;
    }
}
