/*
 * Marks a spot near the nearest player and, after MortatLaunchTime, drops a missile onto it. An
 * explosion spawns when the missile reaches the marker or touches a player. While FollowPlayer is
 * set, Update holds the marker at the target's x map coordinate from enable time, tracks its y map
 * coordinate and snaps to Track ground. The MortarDropMissile callback is hooked once in Awake,
 * and each OnEnable hides the missile and schedules a new launch.
 */
using UnityEngine;
using System.Collections;

public class MortarDrop : MonoBehaviour {

    public float MortatLaunchTime;
    public float Speed;
    public MortarDropMissile Mortar;
    public GameObject ExplosionPrefab;
    public bool FollowPlayer = true;

    private PlayerInformation mTarget;
    private float mTargetLeftRight;

    private int hitLayerMask;

    void Awake()
    {
        hitLayerMask = LayerMask.GetMask("Track");

        if(Mortar != null)
        {
            Mortar.OnPlayerHit += MotarHitPlayer;
        }
    }

    void OnEnable()
    {
        if(Mortar != null)
        {
            Mortar.gameObject.SetActive(false);
        }
        Invoke("LaunchMortar", MortatLaunchTime);

        mTarget = PlayerInformation.GetNearestPlayer(transform.position, true);
        if (mTarget != null)
        {
            // The x map coordinate is frozen here, while Update keeps following the target's y
            // coordinate.
            mTargetLeftRight = mTarget.MapCoord.x;
        }
    }

    void Update()
    {
        if (FollowPlayer && mTarget != null)
        {
            Vector2 mapCoord = new Vector2(mTargetLeftRight, mTarget.MapCoord.y);
            transform.position = Sectormap.instance.SectormapToWorld(mapCoord);
            transform.position = new Vector3(transform.position.x, mTarget.transform.position.y, transform.position.z);
            RaycastHit hit;
            // Casting down from 5 units above for 10 units places the marker on Track surfaces
            // within 5 units of the target's height.
            if (Physics.Raycast(transform.position + Vector3.up * 5.0f, Vector3.down, out hit, 10.0f, hitLayerMask))
            {
                transform.position = hit.point;
            }
        }
    }

    private void LaunchMortar()
    {
        if (Mortar != null)
        {
            // The missile starts 25 units above the marker; at Speed 25 it reaches the 0.25 stop
            // height in about 0.99 s.
            Mortar.transform.localPosition = new Vector3(0.0f, 25.0f, 0.0f);
            StartCoroutine(FallingMortar());
        }
        else
        {
            // Without a missile, the explosion happens at launch time.
            MortarHit();
        }
    }

    private IEnumerator FallingMortar()
    {
        Mortar.gameObject.SetActive(true);
        
        while(Mortar.transform.localPosition.y > 0.25f)
        {
            Mortar.transform.localPosition += Vector3.down * Time.deltaTime * Speed;
            yield return null;
        }
        MortarHit();
    }

    void MotarHitPlayer()
    {
        // Stopping the falling coroutine keeps MortarHit from spawning a second explosion.
        StopAllCoroutines();
        ExplosionPrefab.Spawn( Mortar.transform.position );
        gameObject.Recycle();
    }

    private void MortarHit()
    {
        ExplosionPrefab.Spawn( transform.position );
        gameObject.Recycle();
    }
}
