/*
 * Each time it is enabled, it plays its launch sound and restarts at its parent's origin. It then
 * rises Speed units per second while facing down, and recycles once past Maximumheight.
 */
using UnityEngine;

public class MissleLaunch: MonoBehaviour {

    public float Maximumheight;
    public float Speed;
    public AudioSource LaunchSound;

    void OnEnable()
    {
        transform.localPosition = Vector3.zero;
        LaunchSound.Play();
    }

    void Update()
    {
        transform.LookAt(transform.position + Vector3.down);
        transform.localPosition += Time.deltaTime * Speed * Vector3.up;
        if(transform.localPosition.y > Maximumheight)
        {
            gameObject.Recycle();
        }
    }
}
