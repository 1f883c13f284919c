/*
 * Keeps a static registry of enabled instances and caches FrontBack, the Sectormap y coordinate of
 * this object's position, refreshing it on Start and whenever the Sectormap raises its change
 * event.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResetKey : MonoBehaviour
{
  public float DeathPlaneYCoordinate = 0.0f;
  public float ResetYOffset;
  public bool AddYCoordinateOfGameObject = false;
  public float FrontBack;

  public static List<ResetKey> sActiveResetKeys = new List<ResetKey> ();

  private void Start()
  {
    if(Sectormap.instance != null)
    {
      SectormapChangeHandler();
    }
  }

  private void OnEnable()
  {
    if(!sActiveResetKeys.Contains(this))
    {
      sActiveResetKeys.Add(this);
    }

    // This requires Sectormap.instance to exist when the object is enabled, whereas Start and
    // OnDisable check it for null.
    Sectormap.instance.OnSectormapChange += SectormapChangeHandler;
  }

  private void OnDisable()
  {
    if(sActiveResetKeys.Contains(this))
    {
      sActiveResetKeys.Remove(this);
    }
    if (Sectormap.instance != null && Sectormap.instance.OnSectormapChange != null)
    {
      Sectormap.instance.OnSectormapChange -= SectormapChangeHandler;
    }
  }

  private void SectormapChangeHandler()
  {
    FrontBack = Sectormap.instance.WorldToSectormap(transform.position).y;
  }
}
