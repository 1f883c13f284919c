using UnityEngine;
using System.Collections;

/// <summary>
/// Starts generating the next chunk when the first player passes; later entries only raise the
/// count.
/// </summary>
public class NextChunkTrigger : MonoBehaviour
{
	public bool UseEndlessModeManager = false;

	// Counts how many players have entered the Trigger
	private int playercount = 0;
	private PlayerInformation lastPlayer;


	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("player"))
		{
			// Only objects whose root has PlayerInformation count, so tagged child colliders
			// without it are ignored.
			PlayerInformation player = other.transform.root.GetComponent<PlayerInformation>();
			// A buggy's further colliders do not count it again.
			if (player != null && player != lastPlayer)
			{
				lastPlayer = player;
				playercount++;
			
				// Only the first player starts the coroutine; the second entry is what the
				// endless-mode wait loop looks for.
				if (playercount == 1)
				{
					StartCoroutine(StartNextChunkGeneration());
				}
			}
		}
	}

	IEnumerator StartNextChunkGeneration()
	{
		if (UseEndlessModeManager)
		{
			// Wait till both players entered the trigger OR                              wait till only one player entered the trigger and the other side doesn't exist
			while (PlayerInformation.BothPlayersAlive && playercount < 2) { yield return null; }
			
			yield return new WaitForSeconds(0.75f);
			
			yield return new WaitForEndOfFrame();
			
			EndlessModeManager.Instance.GenerateNextChunk();
		}
		else
		{
			yield return new WaitForEndOfFrame();

			TrackFactory.Instance.GenerateChunk();
			TrackFactory.EnterGate();
		}


		// Disables the trigger once it has fired, so the count never starts a second generation.
		gameObject.SetActive(false);
	}
}
