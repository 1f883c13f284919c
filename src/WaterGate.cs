/*
 * Opens a gate once both players have reached it. Each arrival turns that player's signal from red
 * to green after a delay. When both greens are active, the animator's open trigger fires and the
 * collider is disabled half a second later.
 */
using UnityEngine;

public class WaterGate : MonoBehaviour {

	public Collider GateCollider;
	public Animator GateAnimator;
  public GameObject P1SignalRed;
  public GameObject P1SignalGreen;
  public GameObject P2SignalRed;
  public GameObject P2SignalGreen;

  int mOpenTriggerHash;
	// Use this for initialization

  void Start () {
    mOpenTriggerHash = Animator.StringToHash("open");
  }
	
  void DisableGateCollistion() {
	GateCollider.enabled = false;
  }

  void PlayerOneArrived() {
    P1SignalRed.SetActive(false);
    P1SignalGreen.SetActive(true);
    TryOpenGate();
  }

  void PlayerTwoArived() {
    P2SignalRed.SetActive(false);
    P2SignalGreen.SetActive(true);
    TryOpenGate();
  }

	void OnTriggerEnter(Collider other) {
		Rigidbody rb = CarrotHelper.TryToGetRigidbody(other);
		if( rb != null && rb.gameObject.CompareTag("player") )
		{
			PlayerInformation pi = rb.gameObject.GetComponent<PlayerInformation>();
            // If not both players are alive, a single arrival marks both signals after one second,
            // letting that arrival open the gate.
            if (!PlayerInformation.BothPlayersAlive) {
                Invoke("PlayerOneArrived", 1.0f);
                Invoke("PlayerTwoArived", 1.0f);
            } else {

                if (pi == PlayerInformation.playerOne)
                    Invoke("PlayerOneArrived", 0.5f);

                if (pi == PlayerInformation.playerTwo)
                    Invoke("PlayerTwoArived", 0.5f);

            }
		}
	}

  void TryOpenGate() {
    // The active state of the signal objects is the record of arrival, so the second arrival opens
    // the gate.
    if( P2SignalGreen.activeSelf && P1SignalGreen.activeSelf ){
		OpenGate();
    }
  }

  public void OpenGate() {
    GateAnimator.SetTrigger(mOpenTriggerHash);
    Invoke("DisableGateCollistion", 0.5f);
  }
}
