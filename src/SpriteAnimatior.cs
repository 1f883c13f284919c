/*
 * Plays a sprite sequence at framesPerSecond on an attached Image and, if present, a
 * SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]

public class SpriteAnimatior : MonoBehaviour
{

    public bool loop;
    public Sprite[] sprites;
    public float framesPerSecond = 30f;

    private SpriteRenderer sr;
    private Image i;
    private int frame;
    private float deltaTime;

	private void Start ()
	{
	    sr = GetComponent<SpriteRenderer>();
        i = GetComponent<Image>();
	}

	private void Update ()
	{
        deltaTime += Time.deltaTime;

        // Advances one frame per elapsed 1/framesPerSecond, catching up on several frames after a
        // long frame. Looping wraps the index, and non-looping animations hold the last sprite.
        while (deltaTime * framesPerSecond >= 1f)
        {
            deltaTime -= 1f / framesPerSecond;
            frame++;
            if (loop){
                frame %= sprites.Length;
            }
            else if (frame >= sprites.Length) {
                frame = sprites.Length - 1;
            }

        }
        if (i != null) {
            i.sprite = sprites[frame];
        }

        if (sr != null)
        {
            sr.sprite = sprites[frame];
        }




    }
}
