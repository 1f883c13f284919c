/*
 * Shows each player's shop inventory on the buggy model. UpdateBuggyConfig sets each player's
 * armour, hides every star object in every slot, and then, for each of the two players and five
 * slots, shows the single star object for the equipped item at its bought star level.
 * highlightSlot makes the stars of one slot type flash for both players, adding a FlashEffect
 * component to a star the first time it is needed. PlayerSlots is indexed by player 0 or 1, each
 * slot array by item index, and each star array by star level minus one.
 */
using UnityEngine;
using System;
using System.Collections;


public class BuggyConfiguration : MonoBehaviour 
{
    /// <summary>
    /// Star objects for one item; the object at index n is shown for star level n+1.
    /// </summary>
    [Serializable]
    public struct EquipmentPiece
    {
        public GameObject[] star;
    }

    /// <summary>
    /// Each array is indexed by the item index stored in the inventory for that slot.
    /// </summary>
    [Serializable]
    public struct PlayerEquipment
    {
        public EquipmentPiece[] PrimSlot;
        public EquipmentPiece[] TopSlot;
        public EquipmentPiece[] BotSlot;
        public EquipmentPiece[] RearSlot;
        public EquipmentPiece[] FrontSlot;
    }

    /// <summary>
    /// Index 0 belongs to player one and index 1 to player two; a null entry skips that player's
    /// armour.
    /// </summary>
    public BuggyArmorControl[] ArmorControl;

    /// <summary>
    /// These values are copied onto a FlashEffect only when it is first added.
    /// </summary>
    public Color FlashColor = new Color(1.0f, 0.8f, 0f );
    public float FlashSpeed = 0.1f;
    public float FlashMultiplicator = 1.20f;
    public AnimationCurve flashEffectAnimationCurve;

    /// <summary>
    /// ActivateEquipment and highlightSlot read only entries 0 and 1.
    /// </summary>
    public PlayerEquipment[] PlayerSlots;

	public void UpdateBuggyConfig()
    {
        // Nothing changes unless both inventories exist.
        if (ShopData.Inventories(0) == null || ShopData.Inventories(1) == null)
        {
            return;
        }
           
        // The enum value is offset by one, e.g. a value that casts to 0 calls SetArmor(1).
        if ( ArmorControl[0] != null )
            ArmorControl[0].SetArmor( (int)ShopData.Inventories(0).ArmorEquipped + 1 );
        if ( ArmorControl[1] != null )
            ArmorControl[1].SetArmor( (int)ShopData.Inventories(1).ArmorEquipped + 1 );

        // Every star is hidden first, so stars from earlier equipment do not stay visible.
        foreach (PlayerEquipment player in PlayerSlots)
        {
            foreach (EquipmentPiece piece in player.PrimSlot)
            {
                foreach (GameObject star in piece.star)
                {
                    star.SetActive(false);
                }                
            }
            foreach (EquipmentPiece piece in player.TopSlot)
            {
                foreach (GameObject star in piece.star)
                {
                    star.SetActive(false);
                }                
            }
            foreach (EquipmentPiece piece in player.BotSlot)
            {
                foreach (GameObject star in piece.star)
                {
                    star.SetActive(false);
                }                
            }
            foreach (EquipmentPiece piece in player.RearSlot)
            {
                foreach (GameObject star in piece.star)
                {
                    star.SetActive(false);
                }                
            }
            foreach (EquipmentPiece piece in player.FrontSlot)
            {
                foreach (GameObject star in piece.star)
                {
                    star.SetActive(false);
                }                
            }
        }

        // The stars are revealed only after the hiding pass, for both players and all five slots.
        ActivateEquipment(0, VehicleSlot.Primary);
        ActivateEquipment(0, VehicleSlot.Bottom);
        ActivateEquipment(0, VehicleSlot.Top);
        ActivateEquipment(0, VehicleSlot.Rear);
        ActivateEquipment(0, VehicleSlot.Front);
        ActivateEquipment(1, VehicleSlot.Primary);
        ActivateEquipment(1, VehicleSlot.Bottom);
        ActivateEquipment(1, VehicleSlot.Top);
        ActivateEquipment(1, VehicleSlot.Rear);
        ActivateEquipment(1, VehicleSlot.Front);
    }

    /// <summary>
    /// An item of -1 means nothing is equipped; star then stays NoStar and nothing is shown. For
    /// example, item 2 with a star that casts to 3 enables slotToState[2].star[2].
    /// </summary>
    void ActivateEquipment(int player, VehicleSlot slot)
    {
        int item = -1;
        UpgradeStars star = UpgradeStars.NoStar;
        EquipmentPiece[] slotToState = null;

        switch (slot)
        {
            case VehicleSlot.Primary:

                item = ShopData.Inventories(player).PrimaryWeaponEquipped;
                if(item >= 0)
                {
                    star = ShopData.Inventories(player).GetPrimaryWeaponsBought(item);
                }
                
                slotToState = PlayerSlots[player].PrimSlot;
                break;

            case VehicleSlot.Front:

                item = ShopData.Inventories(player).FrontSlotEquipped;
                if(item >= 0)
                {
                    star = ShopData.Inventories(player).GetFrontUpgradesBought(item);
                }
                slotToState = PlayerSlots[player].FrontSlot;
                break;

            case VehicleSlot.Top: 
                
                item = ShopData.Inventories(player).TopSlotEquipped;
                if(item >= 0)
                {
                    star = ShopData.Inventories(player).GetTopUpgradesBought(item);
                }
                slotToState = PlayerSlots[player].TopSlot;
                break;

            case VehicleSlot.Bottom :
                
                item = ShopData.Inventories(player).BottomSlotEquipped;
                if(item >= 0)
                {
                    star = ShopData.Inventories(player).GetBottomUpgradesBought(item);
                }
                slotToState = PlayerSlots[player].BotSlot;
                break;

            case VehicleSlot.Rear :
                item = ShopData.Inventories(player).RearSlotEquipped;
                if(item >= 0)
                {
                    star = ShopData.Inventories(player).GetRearUpgradesBought(item);
                }
                slotToState = PlayerSlots[player].RearSlot;
                break;
        }
	
        
        if (item >= 0 && star != UpgradeStars.NoStar)
        {
            slotToState[item].star[(int)star-1].SetActive(true);
        }
    }
    
    
    /// <summary>
    /// For both players, flashing is first switched off on the four other slot types, and then the
    /// chosen slot is set to flash.
    /// </summary>
    public void highlightSlot(VehicleSlot slot)
    {
        for(int i = 0; i < 2; i++)
        {
            if(slot != VehicleSlot.Primary)
            {
                setFlashEffectForSlot(PlayerSlots[i].PrimSlot, false);
            }
            if(slot != VehicleSlot.Front)
            {
                setFlashEffectForSlot(PlayerSlots[i].FrontSlot, false);
            }
            if(slot != VehicleSlot.Top)
            {
                setFlashEffectForSlot(PlayerSlots[i].TopSlot, false);
            }
            if(slot != VehicleSlot.Bottom)
            {
                setFlashEffectForSlot(PlayerSlots[i].BotSlot, false);
            }
            if(slot != VehicleSlot.Rear)
            {
                setFlashEffectForSlot(PlayerSlots[i].RearSlot, false);
            }


            switch (slot)
            {
                case VehicleSlot.Primary:
                    setFlashEffectForSlot(PlayerSlots[i].PrimSlot, true);
                    break;
    
                case VehicleSlot.Front:
                    setFlashEffectForSlot(PlayerSlots[i].FrontSlot, true);
                    break;
    
                case VehicleSlot.Top: 
                    setFlashEffectForSlot(PlayerSlots[i].TopSlot, true);
                    break;
    
                case VehicleSlot.Bottom :
                    setFlashEffectForSlot(PlayerSlots[i].BotSlot, true);
                    break;
    
                case VehicleSlot.Rear :
                    setFlashEffectForSlot(PlayerSlots[i].RearSlot, true);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Only stars active in the hierarchy can flash; inactive stars have their flashing stopped and
    /// their effect disabled whatever activeState is. An active star is left unchanged when
    /// activeState is false.
    /// </summary>
    void setFlashEffectForSlot(EquipmentPiece[] slot, bool activeState)
    {
        for(int pieceIndex = 0; pieceIndex < slot.Length; pieceIndex ++)
        {
            for(int starIndex = 0; starIndex < slot[pieceIndex].star.Length; starIndex ++)
            {
                var fe = slot[pieceIndex].star[starIndex].GetComponent<FlashEffect>();

                if(slot[pieceIndex].star[starIndex].activeInHierarchy)
                {
                    if(activeState)
                    {
                        if(fe == null )
                        {
                            // On first use the component is added, its parts are refreshed with
                            // updateParts, and it is configured from this object's flash settings.
                            fe = slot[pieceIndex].star[starIndex].AddComponent<FlashEffect>();
                            fe.updateParts();
                            fe.useShopMultiplicatorCurve = true;
                            fe.shopAnimationCurve = flashEffectAnimationCurve;
                            fe.FlashColor = FlashColor;
                            fe.FlashMultiplicator = FlashMultiplicator;
                        }
                        else
                        {
                            fe.enabled = true;
                        }
                        // FlashUp is called one frame later through a coroutine on this component.
                        StartCoroutine( DelayedFlashUp(fe, FlashSpeed) );
                        
                    }
                }
                else
                {
                    
                    if(fe != null)
                    {
                        fe.StopFlashing();
                        fe.enabled = false;
                    }
                }
            }
        }    
    }
    
    IEnumerator DelayedFlashUp(FlashEffect fe, float speed)
    {
        yield return null;
        fe.FlashUp( speed );
    }
   
   
}
