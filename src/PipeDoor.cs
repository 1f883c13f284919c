/*
 * Plays a left or right opening animation through Animator triggers, along with the hatch sound
 * from an AudioSource on the same object. Each part is skipped when missing, so either can be left
 * out.
 */
using UnityEngine;

public class PipeDoor : MonoBehaviour {

    public Animator Anim;

    private AudioSource hatchAudioSource;

    public string LeftTriggerName = "open_left";
    public string RightTriggerName = "open_right";

    void Awake()
    {
        hatchAudioSource = GetComponent<AudioSource>();
    }

    public void OpenLeft()
    {
        if (Anim != null)
        {
            Anim.SetTrigger(LeftTriggerName);
        }

        if(hatchAudioSource != null)
        {
            hatchAudioSource.Play();
        }
    }

    public void OpenRight()
    {
        if(Anim != null)
        {
            Anim.SetTrigger(RightTriggerName);
        }

        if(hatchAudioSource != null)
        {
            hatchAudioSource.Play();
        }
    }
}
