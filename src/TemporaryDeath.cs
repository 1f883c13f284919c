/*
 * Trigger that passes any player object entering it to LevelInfo's temporary death handling,
 * together with the first child as respawn point and the serialized respawn event.
 */
using UnityEngine;
using UnityEngine.Events;
using System;


public class TemporaryDeath : MonoBehaviour
{

	Transform mRespawnPos;
	[SerializeField] RespawnEvent mOnRespawn = new RespawnEvent();
	
	void OnEnable()
	{
		mRespawnPos = transform.GetChild(0);
	}
	
	void OnTriggerEnter( Collider other ) {
		if( other.gameObject.CompareTag("player") && other.transform.root.GetComponent<PlayerInformation>() != null)
		{
			Debug.Log("temporary death!", gameObject);
			LevelInfo.Instance.TemporaryDeath(other.gameObject, mRespawnPos, mOnRespawn);
		}
	}
	
	[Serializable]
	public class RespawnEvent : UnityEngine.Events.UnityEvent {}
}
