/*
 * On each enable, sets every listed barrel holder active or inactive to match the shared static
 * SpawnBarrelHolders flag.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class WellnesstrainBarrelHolderSwitch : MonoBehaviour
{
	public static bool SpawnBarrelHolders = true;
	public GameObject[] BarrelholderObjects;
	private void OnEnable()
	{
		for (int i = 0; i < BarrelholderObjects.Length; i++)
		{
			BarrelholderObjects[i].SetActive(SpawnBarrelHolders);
		}
	}
}
