/*
 * A pooled timed bomb: on every enable it schedules Explode after Timer seconds and flashes its
 * emission red at ever shorter gaps until then. When it explodes it spawns SpawnOnExplode at its
 * position and recycles itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BouncingBomb : MonoBehaviour {

    public GameObject SpawnOnExplode;
    public float Timer;

    private Renderer mRenderer;

    private void Awake()
    {
        mRenderer = GetComponentInChildren<Renderer>();
    }

    private void OnEnable()
    {
        Invoke("Explode", Timer);
        StartCoroutine(Blink());
        // Resetting the emission to black keeps a recycled bomb from starting out lit.
        mRenderer.material.SetColor("_EmissionColor", Color.black);
    }

    void Explode()
    {
        StopAllCoroutines();
        SpawnOnExplode.Spawn(transform.position);
        gameObject.Recycle();
    }

    IEnumerator Blink()
    {
        float waitTime = Timer * 0.3f;
        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            if (mRenderer.material.HasProperty("_EmissionColor"))
            {
                mRenderer.material.EnableKeyword("_EMISSION");
                mRenderer.material.SetColor("_EmissionColor", Color.red * 2f);
                yield return new WaitForSeconds(0.1f);
                mRenderer.material.SetColor("_EmissionColor", Color.black);
            }
            // Each gap is 70% of the one before; with a Timer of 2 the gaps are 0.6, 0.42 and
            // 0.294 s, each followed by a 0.1 s flash.
            waitTime *= 0.7f;
        }
    }
}
