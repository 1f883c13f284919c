/*
 * Each time the object is enabled, plays the sprite list once on its Image, one sprite per
 * frameTime seconds. With 10 sprites at 0.1 s it runs about 1 second and stays on the last sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class TextureFlipbook : MonoBehaviour {
    public List<Sprite> myFlipbook = new List<Sprite>();
    public float frameTime = 0.1f;
    Image myFlipImage;

	void Awake()
	{
		myFlipImage = GetComponent<Image>();
	}

	void OnEnable () {
        StartCoroutine("Flipit");
		Debug.Log("djdjdjd");
	}

    IEnumerator Flipit()
    {
        for (int step = 0; step < myFlipbook.Count; step++)
        {
            myFlipImage.sprite = myFlipbook[step];
            yield return new WaitForSeconds(frameTime);
        }
    }
}
