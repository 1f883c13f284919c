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
    /// Runs from Awake, OnEnable and Start; the rb check registers with TouchTrigger.sleepers only
    /// when rb is first found.
    /// </summary>
    void SetAsleep()
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
            TouchTrigger.sleepers.Add(rb);
        }


        if (rb != null)
        {
            rb.Sleep();
        }
    }
}
