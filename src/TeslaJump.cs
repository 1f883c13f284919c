using UnityEngine;

public class TeslaJump : MonoBehaviour {

  private LineRenderer mLine;
  public Transform Target;
  public Transform Origin;
	// Use this for initialization
	void Awake () {
    mLine = GetComponent<LineRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
    // Only endpoints 0 and 1 are set; a missing end keeps its last position.
    if( Origin != null )
      mLine.SetPosition(0, Origin.position);

    if( Target != null )
      mLine.SetPosition(1, Target.position);
	}
}
