/*
 * Removes a debris piece a set time after it starts: Init schedules DestroyDebris after DecayTime
 * seconds through ExecutionDelayer and, if CollectorImmunity is set, clears that flag half a
 * second later. Pooled debris (RecycleOnDecay) runs Init on every OnEnable, other debris once in
 * Start.
 */
using UnityEngine;
using Rewired;

public class DebrisDecay : MonoBehaviour {

    public enum DebrisType {
        metal,
        wood,
        generic
    }

    public bool ActivateOnAwake;
    public bool RecycleOnDecay;
    public DebrisType DebrisMaterialType;
    public float DecayTime = 5f;
    public bool CollectorImmunity = true;

    public bool DecreaseDebrisCounter { get; set; }

    void Awake() {
        DecreaseDebrisCounter = false;
        this.enabled = ActivateOnAwake;
    }

    void OnEnable() {
        if (RecycleOnDecay) {
            Init();
        }
    }

    void Start() {
        if (!RecycleOnDecay) {
            Init();
        }
    }

    void Init() {
        ExecutionDelayer.Instance.ExecuteInSeconds(DecayTime, DestroyDebris);
        if (CollectorImmunity) {
            ExecutionDelayer.Instance.ExecuteInSeconds(0.5f, BecomeCollectable);
        }
    }

    void BecomeCollectable() {
        CollectorImmunity = false;
    }

    void DestroyDebris() {
        // The delayed call can arrive after the object is gone; Unity's null comparison on the
        // destroyed component then skips the work.
        if (this != null) {
            if (DecreaseDebrisCounter) {
                DebrisManager.Instance.DebrisDestroyed();
            }

            if (RecycleOnDecay) {
                this.gameObject.Recycle();
            }
            else {
                Destroy(gameObject);
            }
        }
    }
}
