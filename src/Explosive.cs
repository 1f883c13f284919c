/*
 * Spawns a set of prefabs and removes this object when Explode is called: Awake pre-pools each
 * prefab ten deep. With a positive Delay the explosion waits, optionally blinking through
 * FlashEffect with ever shorter gaps.
 */
using UnityEngine;
using System.Collections;

public class Explosive : MonoBehaviour {
    public GameObject[] SpawnOnExplosion;
    public float Delay;
    private FlashEffect flashEffect;

    #region flashing attributes
    public bool blinkBeforeExplosion;
    public float blinkDuration = 0.3f;
    #endregion


    #region MonoBehaviour Methods

    void Awake() {
        flashEffect = GetComponent<FlashEffect>();
        for (int i = 0; i < SpawnOnExplosion.Length; i++) {
            ObjectPool.CreatePool(SpawnOnExplosion[i], 10);
        }
    }

    #endregion

    #region Methods

    public void Explode() {
        if (Delay > 0) {
            if(flashEffect != null && blinkBeforeExplosion)
                StartCoroutine(Blink());
            Invoke("ExplodeInternal", Delay);
        }
        else {
            ExplodeInternal();
        }
    }

    private IEnumerator Blink() {
        for (float totalWaitedTime = 0f, waitTime = 1f; totalWaitedTime < Delay; totalWaitedTime += waitTime) {
            // Each gap is blinkDuration scaled down toward 30% as elapsed time nears Delay; with
            // Delay 1 and blinkDuration 0.3 the gaps run 0.3, 0.237, 0.187 and so on.
            waitTime = (1f-0.7f*(totalWaitedTime/Delay))*blinkDuration;
            flashEffect.FlashUp(2f);
            yield return new WaitForSeconds(waitTime);
            flashEffect.StopFlashing(); 
        }

        flashEffect.StopFlashing();
    }

    void ExplodeInternal() {
        if (LevelInfo.Instance != null && LevelInfo.Instance.WorldMapLevelIndex == 21) {
            Vector3 pos = PlayerInformation.GetBackmostPlayer(true).transform.position;

            // On level index 21, an explosive more than 12 units ahead of the backmost player
            // along z is removed without spawning anything.
            if (pos.z - transform.position.z < -12) {
                Destroy(gameObject);
                return;
            }
        }

        for (int i = 0; i < SpawnOnExplosion.Length; i++) {
            SpawnOnExplosion[i].Spawn(transform.position);
        }
        Destroy(this.gameObject);
    }
    #endregion
}
