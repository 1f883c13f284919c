/*
 * Draws a LineRenderer through the live bullets tracked by StreamEmmitterGun, starting at the gun
 * while it shoots and ending at the last recorded impact point. Each LateUpdate prunes inactive or
 * destroyed bullets, subscribes UpdateLastImpact to bullets that have no OnImpact listeners, and
 * rebuilds the vertices. SetFriendly swaps the line material.
 */
using UnityEngine;

public class QuencherStream : MonoBehaviour {

  public VehicleGun StreamEmmitterGun;

  LineRenderer mLine;

  Vector3? mLastImpact;

  public Material matDefault;
  public Material matFriendly;

  // Use this for initialization
  void Start () {
    mLine = GetComponent<LineRenderer>();
  }

  void LateUpdate () {
    if( StreamEmmitterGun.TrackedBullets.Count > 0 )
    {
      mLine.enabled = true;

      // Remove outdated data
      for( int i = StreamEmmitterGun.TrackedBullets.Count-1; i >= 0; --i)
      {
        if( StreamEmmitterGun.TrackedBullets[i] == null || !StreamEmmitterGun.TrackedBullets[i].activeSelf )
        {
          StreamEmmitterGun.TrackedBullets.RemoveAt(i);
        }
        else
        {
          var bullet = StreamEmmitterGun.TrackedBullets[i].GetComponent<DamagingBullet>();
          // A zero ListenerCount marks a bullet that is not yet subscribed, which avoids adding
          // the listener again on every frame.
          if( bullet != null && bullet.OnImpact.ListenerCount == 0 )
          {
            bullet.OnImpact.AddListener( UpdateLastImpact );
          }
        }
      }

      if( StreamEmmitterGun.TrackedBullets.Count == 0 )
      {
        mLastImpact = null;
      }

      int lineOffset = 0;

      if( StreamEmmitterGun.Shooting )
      {
        // The vertex count is the number of bullets, plus one for the gun, plus one if an impact
        // is known; for example, 3 bullets with an impact give 5 vertices, indices 0 to 4.
        mLine.SetVertexCount(StreamEmmitterGun.TrackedBullets.Count + (mLastImpact == null ? 1 : 2));
        mLine.SetPosition(0, StreamEmmitterGun.transform.position);
        lineOffset = 1;
      }
      else
      {
        mLine.SetVertexCount(StreamEmmitterGun.TrackedBullets.Count + (mLastImpact == null ? 0 : 1));
      }

      for( int i = 0; i < StreamEmmitterGun.TrackedBullets.Count; ++i)
      {
        mLine.SetPosition(i + lineOffset, StreamEmmitterGun.TrackedBullets[i].transform.position);
      }

      if( mLastImpact != null )
      {
        // The impact goes after the last bullet, at index Count + lineOffset.
        mLine.SetPosition(StreamEmmitterGun.TrackedBullets.Count + lineOffset, (Vector3)mLastImpact);
      }

    }
    else
    {
      mLine.enabled = false;
    }
  }

  void UpdateLastImpact(GameObject bullet)
  {
    var b = bullet.GetComponent<DamagingBullet>();
    b.OnImpact.RemoveListener( UpdateLastImpact );
    mLastImpact = bullet.transform.position;
  }

  public void SetFriendly(bool friendly)
  {
    if( mLine != null )
    {
      if( friendly )
      {
        if( matFriendly != null )
        {
          mLine.material = matFriendly;
        }
      }
      else if ( matDefault != null )
      {
        mLine.material = matDefault;
      }
    }
  }

}
