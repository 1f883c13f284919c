/*
 * Sends a Unity Analytics custom event when GameManager reports a level start, recording the scene
 * name and each equipped item for the first profile, and also for the second profile when
 * Multiplayer is true. Campaign mode sends levelstarted-campaign events that include money; every
 * other mode sends levelstarted-freeplay events without it. Start subscribes and keeps the object
 * across scene loads; OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsHelper : MonoBehaviour {

    /* SYSTEM FUNCTIONS */

    void Start()
    {
        // The object survives scene loads, so this one subscription keeps firing for every later
        // level start.
        GenericSingletonBehaviour<GameManager>.Instance.OnLevelStarted += LevelStart;
        DontDestroyOnLoad(this.gameObject);
    }

    void OnDestroy()
    {
        // Checking hasInstance first skips the unsubscribe when no GameManager exists during
        // teardown.
        if (GenericSingletonBehaviour<GameManager>.hasInstance)
        {
            GenericSingletonBehaviour<GameManager>.Instance.OnLevelStarted -= LevelStart;
        }
    }

    void LevelStart()
    {
        if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Campaign)
        {
            //progression level for the top profile
            PlayerShopData Pdata = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(0);
            // Read once and reused for the second profile's money value.
            bool ObsoleteFlag = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetObfuscatedFlag();
            // Each value is prefixed with "e", so it is sent as a string rather than a number; an
            // equipped id of 3 becomes "e3". Money is read directly when ObsoleteFlag is false,
            // and otherwise through the Value of an ObscureInt cast.
            Analytics.CustomEvent("levelstarted-campaign", new Dictionary<string, object>
            {
                { "level", SceneManager.GetActiveScene().name },
                { "primary", "e" + Pdata.PrimaryWeaponEquipped },
                { "frontslot",  "e" + Pdata.FrontSlotEquipped },
                { "topslot",  "e" + Pdata.TopSlotEquipped },
                { "bottomslot",  "e" + Pdata.BottomSlotEquipped },
                { "rearslot",  "e" + Pdata.RearSlotEquipped},
                { "armor",  "e" + Pdata.ArmorEquipped },
                { "money", "e" + (ObsoleteFlag == false ? Pdata.Money : ((ObscureInt)Pdata.Money).Value)}
            });

            //progression level for bottom profile in multiplayer
            if (GenericSingletonBehaviour<GameManager>.Instance.Multiplayer == true)
            {
                 // Profile index 1 reuses Pdata and the same event name, so the two players are
                 // told apart only by the order and contents of the events.
                 Pdata = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(1);
                Analytics.CustomEvent("levelstarted-campaign", new Dictionary<string, object>
                {
                    { "level", SceneManager.GetActiveScene().name },
                    { "primary", "e" + Pdata.PrimaryWeaponEquipped },
                    { "frontslot",  "e" + Pdata.FrontSlotEquipped },
                    { "topslot",  "e" + Pdata.TopSlotEquipped },
                    { "bottomslot",  "e" + Pdata.BottomSlotEquipped },
                    { "rearslot",  "e" + Pdata.RearSlotEquipped},
                    { "armor",  "e" + Pdata.ArmorEquipped },
                    { "money", "e" + (ObsoleteFlag == false ? Pdata.Money : ((ObscureInt)Pdata.Money).Value)}
                });
            }
        }
        else
        {
            //progression level for freeplay
            PlayerShopData Pdata = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(0);
            // Freeplay events omit money and never read ObsoleteFlag.
            Analytics.CustomEvent("levelstarted-freeplay", new Dictionary<string, object>
            {
                { "level", SceneManager.GetActiveScene().name },
                { "primary", "e" + Pdata.PrimaryWeaponEquipped },
                { "frontslot",  "e" + Pdata.FrontSlotEquipped },
                { "topslot",  "e" + Pdata.TopSlotEquipped },
                { "bottomslot",  "e" + Pdata.BottomSlotEquipped },
                { "rearslot",  "e" + Pdata.RearSlotEquipped},
                { "armor",  "e" + Pdata.ArmorEquipped }
            });

            //progression level for bottom profile in multiplayer
            if (GenericSingletonBehaviour<GameManager>.Instance.Multiplayer == true)
            {
                Pdata = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(1);
                Analytics.CustomEvent("levelstarted-freeplay", new Dictionary<string, object>
                {
                    { "level", SceneManager.GetActiveScene().name },
                    { "primary", "e" + Pdata.PrimaryWeaponEquipped },
                    { "frontslot",  "e" + Pdata.FrontSlotEquipped },
                    { "topslot",  "e" + Pdata.TopSlotEquipped },
                    { "bottomslot",  "e" + Pdata.BottomSlotEquipped },
                    { "rearslot",  "e" + Pdata.RearSlotEquipped},
                    { "armor",  "e" + Pdata.ArmorEquipped }
                });
            }
        }
    }
}
