using UnityEngine;

/// <summary>
/// Trigger dialogue.
/// </summary>
public class TriggerDialogue : MonoBehaviour {
	public StringIdentifier stringID;
	public string Portrait;
	public float DisplayTime;
	//getting the access of audio source to cache it 
	private AudioSource mAudio;
    //condition when you have entered and preventing from repeating triggering
	private bool triggered;

    // Reference to audio source on this object.
    void Start() {
        mAudio = GetComponent<AudioSource>();
        if (mAudio == null)
            Debug.LogWarning("TriggerDialogue missing AudioSource");
    }
    //when the player enters, the dialogue is queued and the audio is played once
	public void OnTriggerEnter(Collider other){
		// Compares against the lowercase tag "player". Without an AudioSource the dialogue never
		// fires, and triggered stays false.
		if (!triggered && other.gameObject.CompareTag ("player")) {
			if (mAudio != null) {
				// Set before queueing so that a re-entry during playback cannot queue the dialogue
				// again.
				triggered = true;
                DialogueSystem.Instance.QueueDialogue(stringID, Portrait, DisplayTime);
				// Assumes an assigned clip; the Invoke below reads mAudio.clip.length.
				mAudio.Play ();
				//invokes clip finished
				Invoke ("ClipFinisched", mAudio.clip.length);
			}
		}
	}
}
