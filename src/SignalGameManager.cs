/*
 * Sends a chosen game manager signal when this object wakes and another when it is destroyed. A
 * value of Nothing sends none.
 */
using UnityEngine;


public class SignalGameManager : MonoBehaviour
{
    public GameManagerSignalsEnum SignalOnAwake;
    public GameManagerSignalsEnum SignalOnDestroy;

    void Awake()
    {
        if(SignalOnAwake != GameManagerSignalsEnum.Nothing)
        {
            GameManager.Instance.TriggerSignal(SignalOnAwake);
        }
    }

    void OnDestroy()
    {
        if (SignalOnDestroy != GameManagerSignalsEnum.Nothing)
        {
            GameManager.Instance.TriggerSignal(SignalOnDestroy);
        }
    }
}
