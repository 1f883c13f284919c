/*
 * Forwards trigger enter and exit on this object to the _ext handlers of targetScript.
 */
using UnityEngine;

public class SendCollisionInfo : MonoBehaviour {

    public TeslaGun targetScript;

    void OnTriggerExit(Collider other) {
        targetScript.OnTriggerExit_ext(other);
    }

    void OnTriggerEnter(Collider other) {
        targetScript.OnTriggerEnter_ext(other);
    }
}
