/*
 * Animates a pooled explosion mark: each enable fires the init_quick or init trigger on its
 * Animator at the end of that frame, and Decay returns the object to the pool.
 */
using UnityEngine;
using System.Collections;

public class ExplosionMark : MonoBehaviour {

    public bool QuickDecay;

    #region MonoBehaviour Methods

    void OnEnable() {
        StartCoroutine(TriggerAnimationAtEndOfFrame(QuickDecay ? "init_quick" : "init"));
    }

    void OnDisable() {
        TriggerAnimationAtEndOfFrame("reset");
    }

    #endregion

    #region Methods

    IEnumerator TriggerAnimationAtEndOfFrame(string triggerName) {
        yield return new WaitForEndOfFrame();

        TriggerAnimation(triggerName);
    }

    void TriggerAnimation(string triggerName) {
        Animator anim = GetComponent< Animator>();
        if (anim != null) {
            anim.SetTrigger(triggerName);
        }
    }

    /// <summary>
    /// Public, so whatever ends the mark's life calls it; nothing in this class does.
    /// </summary>
    public void Decay() {
        this.gameObject.Recycle();
    }
    #endregion
}
