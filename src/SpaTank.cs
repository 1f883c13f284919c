/*
 * Scrolls each renderer's main texture vertically at ThreadSpeed per second, wrapping the offset
 * back into 0..1.
 */
using UnityEngine;

public class SpaTank : MonoBehaviour {
	public Renderer[] Threads;
	public float ThreadSpeed;
	private float mThreadOffset;
	void Update () {
		foreach (Renderer thread in Threads) {
			thread.material.SetTextureOffset("_MainTex", new Vector2(0, mThreadOffset));		
		}
		mThreadOffset += Time.deltaTime * ThreadSpeed;
		if (mThreadOffset >= 1f){
			mThreadOffset -= 1f;
		}
	}
}
