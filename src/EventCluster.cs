/*
 * Spawns a list of prefabs from one pooled object: on enable a coroutine waits a frame, then
 * spawns each entry after its delay at its offset turned by this object's rotation. It recycles
 * the object when done, or, with DecayAfterTime, Decay does so after DecayTime; disabling cancels
 * both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class EventCluster : MonoBehaviour {

    public bool DecayAfterTime;
    public float DecayTime;

    public EventSpawn[] SpawnEvents;

    #region MonoBehaviour Methods

    void OnEnable() {
        StartCoroutine(Spawn_CR());
        if (DecayAfterTime) {
            Invoke("Decay", DecayTime);
        }
    }

    void OnDisable() {
        StopAllCoroutines();
        CancelInvoke("Decay");
    }

    #endregion

    #region Methods

    IEnumerator Spawn_CR() {
        yield return null;

        foreach (EventSpawn es in SpawnEvents) {
            if (es.SpawnDelay > 0) {
                // Delays add up: entries with delays of 1 and 2 seconds spawn about 1 and 3
                // seconds in.
                yield return new WaitForSeconds(es.SpawnDelay);
            }

            Vector3 position = transform.position + transform.TransformDirection(es.PositionOffset);
            es.SpawnedPrefab.Spawn(position);
        }

        if (!DecayAfterTime) {
            this.gameObject.Recycle();
        }
    }

    void Decay() {
        this.gameObject.Recycle();
    }
    #endregion
    #region Nested Classes

    [Serializable]
    public class EventSpawn {
        public GameObject SpawnedPrefab;
        public Vector3 PositionOffset;
        public float SpawnDelay;
    }

    #endregion
}
