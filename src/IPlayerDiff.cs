/*
 * Base for components that differ per player; the enum overload forwards to the int overload.
 */
using UnityEngine;

public class IPlayerDiff : MonoBehaviour
{
	public virtual void SetPlayer(PlayerInformation.PlayerNumber playerNumber)
	{
		SetPlayer ((int)playerNumber);
	}

	public virtual void SetPlayer(int playerId)
	{
		Debug.Log ("IPlayerDiff.SetPlayer not implemented!");
	}
}
