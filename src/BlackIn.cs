/*
 * Component whose Disable method hides the object it is attached to.
 */
using UnityEngine;

public class BlackIn : MonoBehaviour {
    public GameObject WaitingText;

    void Awake()
    {
    }
    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
