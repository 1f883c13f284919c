/*
 * Holds an array of banner sprites assigned in the inspector and has no behaviour of its own.
 */
using UnityEngine;

public class ShopItemBanner : MonoBehaviour {
	public Sprite[] BannerImages;
}
