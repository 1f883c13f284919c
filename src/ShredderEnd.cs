/*
 * Makes a vehicle explode when a rigidbody carrying a Shredder component enters this trigger.
 */
using UnityEngine;

public class ShredderEnd : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        Rigidbody body = CarrotHelper.TryToGetRigidbody(other);

        if (body != null && body.gameObject.GetComponent<Shredder>() != null)
        {
            body.gameObject.GetComponent<VehicleDestroyAnimation>().Explode();
        }
    }
}
