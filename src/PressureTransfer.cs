/*
 * Moves this object from SourcePlayer to TargetPlayer over one second along an arc, then destroys
 * itself and adds PressureAmount to the target's PlayerInformation.
 */
using UnityEngine;

public class PressureTransfer : MonoBehaviour
{
  public Transform SourcePlayer;
  public Transform TargetPlayer;
  float lerpFactor = 0;
  public float PressureAmount = 0;
  // Update is called once per frame
  void Update()
  {
    if( SourcePlayer != null && TargetPlayer != null )
    {
      lerpFactor += Time.deltaTime;
      if( lerpFactor >= 1 )
      {
        Destroy(gameObject);
        PlayerInformation pi = TargetPlayer.GetComponent<PlayerInformation>();
        if( pi != null )
        {
          pi.Pressure += PressureAmount;
        }
      }
      else
      {
        // X and Z follow both players' current positions, while Y is an absolute arc that rises
        // from 0 to 3 at lerpFactor 0.5 and falls back to 0.
        this.transform.position = new Vector3(Mathf.Lerp(SourcePlayer.transform.position.x, TargetPlayer.transform.position.x, lerpFactor),
                                              Mathf.Sin(lerpFactor * Mathf.PI) * 3,
                                              Mathf.Lerp(SourcePlayer.transform.position.z, TargetPlayer.transform.position.z, lerpFactor));
      }
    }
  }
}
