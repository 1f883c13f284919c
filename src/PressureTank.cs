using UnityEngine;
/// <summary>
/// Attach to any gameobject (that has a parent with PlayerInformation) to increase the players pressure capacity. Can be used for e.g. upgrade packages.
/// </summary>
public class PressureTank : MonoBehaviour {

    public float Capacity;

	void Start () {
        // Only the root object is searched, so PlayerInformation must be on the root.
        var info = transform.root.GetComponent<PlayerInformation>();
         if (info != null) {
            info.ChangePressureCapacityByValue(Capacity);
        }
	}

    /// <summary>
    /// Gives back exactly what Start added, so adding and removing a tank leaves capacity
    /// unchanged.
    /// </summary>
    void OnDestroy() {
        var info = transform.root.GetComponent<PlayerInformation>();
        if (info != null) {
            info.ChangePressureCapacityByValue(-Capacity);
        }
    }
}
