/*
 * Shows the followed target's sector map coordinates in a text label every frame. The x value and
 * the screen-relative front/back value are printed to four decimals, and the text turns red when
 * either raw sector map coordinate is negative.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(FollowingUI))]
public class DisplaySectormapCoords : MonoBehaviour 
{
	FollowingUI mFollow;
	public Text TextObject;

	void Awake()
	{
		mFollow = GetComponent<FollowingUI>();
	}

	void Update()
	{
		Vector2 pos = Sectormap.instance.WorldToSectormap(mFollow.FollowTarget.position, false);
		float screenPos = Sectormap.instance.GetScreenRelativeFrontBack(pos.y);

		TextObject.text = pos.x.ToString("0.0000") + " | " + screenPos.ToString("0.0000") + "\n" + screenPos;

		// The colour checks the raw pos.y, not the converted screenPos that is displayed.
		if (pos.x < 0 || pos.y < 0)
		{
			TextObject.color = Color.red;
		}
		else
		{
			TextObject.color = Color.white;
		}
	}
}
