/*
 * When a Blimp enters this trigger, raises its FlightHeight to 100 and destroys both it and this
 * object ten seconds later.
 */
using UnityEngine;

public class BlimpEnd : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Blimp b = other.gameObject.GetComponentInParent<Blimp>();

        if (b != null)
        {
            b.FlightHeight = 100;
            Destroy(b.gameObject, 10);
            Destroy(gameObject, 10);
        }
    }
}
