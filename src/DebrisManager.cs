using UnityEngine;

/// <summary>
/// Caps the debris pieces that get a real Rigidbody; past the cap Destructable gives new pieces
/// PseudoPhysics. It lives in the scene (made on first use), so the count starts over with each
/// scene, whose debris is gone with it.
/// </summary>
public class DebrisManager : MonoBehaviour
{
    /// <summary>
    /// Pieces decay after 4 s (Destructable), so this allows a few objects breaking at once.
    /// </summary>
    private const int cMaxDebris = 50;

    private static DebrisManager sInstance;

    private int mDebrisCount;

    public static DebrisManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new GameObject("DebrisManager").AddComponent<DebrisManager>();
            }
            return sInstance;
        }
    }

    public bool ShouldSpawnDebris()
    {
        return mDebrisCount < cMaxDebris;
    }

    public void DebrisCreated()
    {
        mDebrisCount++;
    }

    public void DebrisDestroyed()
    {
        if (mDebrisCount > 0)
        {
            mDebrisCount--;
        }
    }
}
