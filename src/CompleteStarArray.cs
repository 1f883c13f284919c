/*
 * Plays a staggered star-drop sequence as a coroutine. The first star always drops, and each
 * further star drops only while the count passed in exceeds its threshold: for example, stars = 2
 * drops Star1, Star2 and Star3. The attached sound replays with each drop, and the shared delay is
 * waited after each one.
 */
using UnityEngine;
using System.Collections;

public class CompleteStarArray : MonoBehaviour 
{
	public Animator Star1;
	public Animator Star2;
	public Animator Star3;
	public Animator Star4;
	public Animator Star5;
	private AudioSource audioSource;
	
	/// <summary>
	/// Static, so a change here alters the pacing of every star sequence at once.
	/// </summary>
	public static float waitDelay = 0.15f;
	
	public IEnumerator ShowStars_cr(int stars)
	{
		// Looked up on each call; with no AudioSource on this object the drops still play,
		// silently.
		audioSource = GetComponent<AudioSource>();
		Star1.SetTrigger("dropStar");
		if(audioSource!=null){
			audioSource.Play();
		}
		yield return new WaitForSeconds(waitDelay);
		
		if( stars > 0 )
		{
			Star2.SetTrigger("dropStar");
			if(audioSource!=null){
				audioSource.Play();
			}
			yield return new WaitForSeconds(waitDelay);
		}
		
		if( stars > 1 )
		{
			Star3.SetTrigger("dropStar");
			if(audioSource!=null){
				audioSource.Play();
			}
			yield return new WaitForSeconds(waitDelay);
		}
		
		if( stars > 2 )
		{
			Star4.SetTrigger("dropStar");
			if(audioSource!=null){
				audioSource.Play();
			}
			yield return new WaitForSeconds(waitDelay);
		}
		
		if( stars > 3 )
		{
			Star5.SetTrigger("dropStar");
			if(audioSource!=null){
				audioSource.Play();
			}
			yield return new WaitForSeconds(waitDelay);
		}
	}
}
