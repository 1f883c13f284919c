/*
 * Keeps a key icon on a UI Image and/or SpriteRenderer matched to one player's binding for KeyId.
 * It fetches the sprite from the KeyTipManager on enable and whenever the manager raises its
 * update event, and unsubscribes on destroy if the manager still exists.
 */
using UnityEngine;

public class KeyTip : MonoBehaviour
{
    public int PlayerInputID;
    public string KeyId;

    private SpriteRenderer sr;
    private UnityEngine.UI.Image i;

    private void OnEnable()
    {
        sr = GetComponent<SpriteRenderer>();
        i = GetComponent<UnityEngine.UI.Image>();
        UpdateKeyTip();
    }

    private void Start()
    {
        // Subscribing in Start adds the handler once per object rather than on every enable; the
        // parameterless overload is the one attached.
        GenericSingletonBehaviour<KeyTipManager>.Instance.OnUpdateKeyTips += UpdateKeyTip;
    }

    public void UpdateKeyTip()
    {
        UpdateKeyTip(PlayerInputID);
    }

    public void UpdateKeyTip(int playerId)
    {
        // The id check lets callers pass any player while only tips for that player refresh.
        if (GenericSingletonBehaviour<KeyTipManager>.hasInstance && playerId == PlayerInputID)
        {
            Sprite icon = GenericSingletonBehaviour<KeyTipManager>.Instance.GetKeyIcon(KeyId, PlayerInputID);
            if (i != null)
            {
                i.sprite = icon;
            }
            if (sr != null) 
            {
                sr.sprite = icon;
            }
        }
    }

    private void OnDestroy()
    {
        if (GenericSingletonBehaviour<KeyTipManager>.hasInstance)
        {
            GenericSingletonBehaviour<KeyTipManager>.Instance.OnUpdateKeyTips -= UpdateKeyTip;
        }
    }
}
