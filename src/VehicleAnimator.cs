/*
 * Fires Animator triggers by name through an inspector list that pairs each animator with a
 * trigger name.
 */
using UnityEngine;
using System;

public class  VehicleAnimator : MonoBehaviour {
    [SerializeField]
	public AnimationTrigger[] Animations;

	public void TriggerAnimation(string triggerName) {
		foreach (AnimationTrigger animationTrigger in Animations) {
			// Stops at the first matching entry, so later duplicates never fire; an unknown name
			// does nothing.
			if (animationTrigger.triggerName == triggerName) {
				if (animationTrigger.animator != null) {
					animationTrigger.animator.SetTrigger(animationTrigger.triggerName);
				}
				break;		
			}
		}
	}

    [Serializable]
    public struct AnimationTrigger
    {
        public Animator animator;
        public string triggerName;
    }
}
