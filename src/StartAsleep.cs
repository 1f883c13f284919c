using UnityEngine;

public class StartAsleep : MonoBehaviour
{
    Rigidbody rb;

    void Awake ()
    {
        SetAsleep();
    }

    void OnEnable ()
    {
        SetAsleep();
    }

    void Start()
    {
        SetAsleep();
    }

    /// <summary>
    /// Runs from Awake, OnEnable and Start; registers with TouchTrigger.sleepers only when rb is
    /// first found (an object without a Rigidbody registers nothing).
    /// </summary>
    void SetAsleep()
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
            if (rb != null)
            {
                TouchTrigger.sleepers.Add(rb);
            }
        }


        if (rb != null)
        {
            rb.Sleep();
        }
    }
}
