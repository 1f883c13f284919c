using UnityEngine;

public class ShopCharacter : MonoBehaviour
{
    //The 2 values used to pick a random animation's index
    public int MinRandomNumber;
    public int MaxRandomNumber;

    //The collection of sounds to pick at random
    public AudioClip[] SoundBits;

    //The 2 components attached to the character object
    private AudioSource mAudio;
    private Animator mAnimator;

    private void Awake()
    {
        mAudio = GetComponent<AudioSource>();
        mAnimator = GetComponent<Animator>();
    }

    //This is an animation event - it's called in the animation curve
    public void RandomIdleAnimation()
    {
        // Unity's int Random.Range excludes the maximum, so Min 1 and Max 4 give 1, 2 or 3.
        int randomIndex = Random.Range(MinRandomNumber, MaxRandomNumber);
        mAnimator.SetInteger("random", randomIndex);
    }

    //I wanted to use a simple string to set the animation's trigger - this method does that and also sets the Animator's int to 0, which will play the correct animation
    public void SetAnimationTrigger(string triggerName)
    {
        // Setting "random" to 0 before the trigger keeps a random idle value from taking over the
        // triggered animation.
        mAnimator.SetInteger("random", 0);
        mAnimator.SetTrigger(triggerName);
    }

    //Animation event that plays a random audioclip
    public void PlayRandomSound()
    {
        if (mAudio != null && SoundBits != null && SoundBits.Length > 0)
        {
            // The int overload excludes Length, so the index is always valid.
            mAudio.clip = SoundBits[Random.Range(0, SoundBits.Length)];
            mAudio.Play();
        }
    }
}
