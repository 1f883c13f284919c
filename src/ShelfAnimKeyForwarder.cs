/*
 * Relays animation-event calls for shelf page turns and the category text to its ShopGarage.
 */
using UnityEngine;

public class ShelfAnimKeyForwarder : MonoBehaviour {
	
	public ShopGarage Garage;
	
	public void ShelfPageForward()
	{
		Garage.ShelfTurnForwards();
	}
	
	public void ShelfPageBackward()
	{
		Garage.ShelfTurnBackwards();
	}
	
	public void SetCategoryText()
	{
		Garage.SetCategoryText();
	}
}
