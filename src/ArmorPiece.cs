/*
 * Raises the root object's maximum health by ArmorValue while this piece exists and takes it back
 * off when the piece is destroyed.
 */
using UnityEngine;

public class ArmorPiece : MonoBehaviour {

    public float ArmorValue;

    void Start()
    {
        PlayerInformation info = transform.root.GetComponent<PlayerInformation>();
        // A root without PlayerInformation gets no change.
        if (info != null)
        {
            info.ChangeMaxHealthByValue(ArmorValue);
        }
    }

    private void OnDestroy()
    {
        PlayerInformation info = transform.root.GetComponent<PlayerInformation>();
        if (info != null)
        {
            info.ChangeMaxHealthByValue(-ArmorValue);
        }
    }

}
