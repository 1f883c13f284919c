/*
 * Samples game state into a list of DataPoint rows and, when the component is disabled, writes
 * those rows to a CSV file in persistentDataPath along with both players' equipment, the
 * difficulty and damage-per-second figures. One of the two Start methods picks the sampling
 * trigger, either elapsed time or a rise in HighestProgress, and captures equipment; Update then
 * adds a row each time the trigger's interval is reached. Other code keeps the enemy and
 * projectile counters current through the Add and Remove calls. StopLogging records a cause and
 * destroys the object, which leads to OnDisable writing the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Logs certain info to a .csv file upon completing a level.
/// </summary>
public class AnalyticsLogger : GenericSingletonBehaviour<AnalyticsLogger> {
    /// <summary>
    /// One sample row, copied from PlayerInformation, LevelInfo and the running counters at the
    /// moment it is generated.
    /// </summary>
    public struct DataPoint {
        public float TimeSinceLevelLoad;
        public float FrontBack;
        public float Health_P1;
        public float Health_P2;
        public float Pressure_P1;
        public float Pressure_P2;
        public float V1;
        public float V2;
        public float Gold;
        public int Combo;
        public int EnemyCount;
        public float MaxEnemyHealth;
        public int ProjectilesOnScreen;
    }

    /// <summary>
    /// Minimum rise in PlayerInformation.HighestProgress between rows in progress-based mode.
    /// </summary>
    private float _loggingFrontBackInterval;
    /// <summary>
    /// Minimum seconds between rows in time-based mode.
    /// </summary>
    private float _loggingTimeInterval;
    /// <summary>
    /// Chooses which of the two checks Update runs.
    /// </summary>
    private bool _timeBased;
    /// <summary>
    /// HighestProgress at the last row, the baseline for the progress check.
    /// </summary>
    private float _loggedProgress;
    /// <summary>
    /// Time.timeSinceLevelLoad at the last time-based row; also the divisor for both DPS figures.
    /// </summary>
    private float _loggedTime;
    /// <summary>
    /// Counts kept by AddEnemy/RemoveEnemy and AddBullet/RemoveBullet; each Add needs exactly one
    /// matching Remove, because the counts are not clamped at zero.
    /// </summary>
    private int _enemiesOnScreen;
    /// <summary>
    /// Health passed to AddEnemy minus health passed to RemoveEnemy, so it is a running sum.
    /// </summary>
    private float _maxEnemyHealth;
    private int _projectilesOnScreen;
    /// <summary>
    /// Set by StopLogging and written to the third line of the file.
    /// </summary>
    private string _stopCause;
    /// <summary>
    /// Set only by StartLoggingTimeBased.
    /// </summary>
    private string _difficulty;
    /// <summary>
    /// Damage per second as invariant-culture text, overwritten at every row.
    /// </summary>
    private string _dps1;
    private string _dps2;
    /// <summary>
    /// Per-player equipment labels at index 0 and 1, filled by FetchEquipment.
    /// </summary>
    private string[] weapon;
    private string[] front;
    private string[] rear;
    private string[] bottom;
    private string[] top;
    private string[] armor;


    /// <summary>
    /// Rows in sample order; OnDisable writes the whole list at once.
    /// </summary>
    private List<DataPoint> _data = new List<DataPoint>();

    /// <summary>
    /// Reports whether an AnalyticsLogger instance exists, not whether a Start method has run.
    /// </summary>
    public static bool IsLogging() {
        return hasInstance;
    }

    public override string GetName()
    {
        return "AnalyticsLogger";
    }

    /// <summary>
    /// The time baseline is reset to now, so the first row comes one interval later; starting at
    /// 3.0 s with 0.5 gives a first row at or after 3.5 s.
    /// </summary>
    public void StartLoggingTimeBased(float timeInterval = 0.5f) {
        _timeBased = true;
        _loggingTimeInterval = timeInterval;
        _loggedTime = Time.timeSinceLevelLoad;
        _difficulty = LevelInfo.Instance.Difficulty.ToString();
        FetchEquipment(0);
        FetchEquipment(1);
    }

    /// <summary>
    /// Takes the current HighestProgress as the baseline; difficulty is not captured here.
    /// </summary>
    public void StartLoggingProgressBased(float progressInterval = 0.0002f) {
        _timeBased = false;
        _loggingFrontBackInterval = progressInterval;
        _loggedProgress = PlayerInformation.HighestProgress;
        FetchEquipment(0);
        FetchEquipment(1);
    }

    public void AddBullet() {
        _projectilesOnScreen++;
    }

    public void RemoveBullet() {
        _projectilesOnScreen--;
    }

    /// <summary>
    /// Registers an enemy on screen and adds its health to the total.
    /// </summary>
    /// <param name="health"></param>
    public void AddEnemy(float health = 0.0f) {
        _maxEnemyHealth += health;
        _enemiesOnScreen++;
    }

    /// <summary>
    /// Removes an enemy from the screen count and subtracts its health from the total.
    /// </summary>
    /// <param name="health"></param>
    public void RemoveEnemy(float health = 0.0f) {
        _maxEnemyHealth -= health;
        _enemiesOnScreen--;
    }

    void Update()
    {
        if (_timeBased) {
            // The baseline moves to the frame time rather than by a whole interval, so late frames
            // push later rows back: with interval 0.5 and baseline 2.0, a frame at 2.52 logs a row
            // and the next row needs 3.02.
            if (Time.timeSinceLevelLoad - _loggedTime >= _loggingTimeInterval) {
                _loggedTime = Time.timeSinceLevelLoad;
                GenerateDataPoint();
            }
        }
        else {
            // Only a rise in HighestProgress counts: with baseline 0.1000 and interval 0.0002, a
            // value of 0.1003 logs a row and becomes the new baseline.
            if (PlayerInformation.HighestProgress - _loggedProgress >= _loggingFrontBackInterval) {
                _loggedProgress = PlayerInformation.HighestProgress;
                GenerateDataPoint();
            }
        }
    }

    /// <summary>
    /// Reads the equipment of a player
    /// </summary>
    /// <param name="playerID"></param>
    private void FetchEquipment(int playerID)
    {
        // playerID indexes the two-slot arrays, so only 0 and 1 are valid; any other value throws
        // IndexOutOfRangeException.
        PlayerShopData Pdata = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(playerID);
        // The arrays are created on the first call and kept, so the call for the second player
        // fills index 1 of the same arrays.
        if (weapon == null) {
            weapon = new string[2] {string.Empty, string.Empty};
        }
        if (front == null) {
            front = new string[2]{ string.Empty, string.Empty };
        }
        if (rear == null) {
            rear = new string[2] { string.Empty, string.Empty };
        }
        if (top == null) {
            top = new string[2] { string.Empty, string.Empty };
        }
        if (bottom == null) {
            bottom = new string[2] { string.Empty, string.Empty };
        }
        if (armor == null) {
            armor = new string[2] { string.Empty, string.Empty };
        }

        // Each switch sets a fixed CSV label for the equipped id; an id with no case leaves the
        // previous text in place, which is empty on a first fetch.
        switch (Pdata.PrimaryWeaponEquipped) {
            case (sbyte)WeaponId.Mechgun:
                weapon[playerID] = "spitting mary";
                break;
            case (sbyte)WeaponId.Raygun:
                weapon[playerID] = "master blaster";
                break;
            case (sbyte)WeaponId.Bluderbuss:
                weapon[playerID] = "bluderbuss";
                break;
            case (sbyte)WeaponId.Flamethrower:
                weapon[playerID] = "flamethrower";
                break;
            case (sbyte)WeaponId.Laser:
                weapon[playerID] = "raygun";
                break;
            case (sbyte)WeaponId.Tesla:
                weapon[playerID] = "tesla";
                break;
            case (sbyte)WeaponId.Missile:
                weapon[playerID] = "missiles";
                break;
            case (sbyte)WeaponId.Mortar:
                weapon[playerID] = "mortar";
                break;
            case (sbyte)WeaponId.Sawblade:
                weapon[playerID] = "sawblade";
                break;
        }
            // The bought count for the equipped item is appended after a space, so Mechgun with
            // GetPrimaryWeaponsBought returning 2 gives "spitting mary 2"; because of +=, the
            // count is also appended to any text left from an earlier call when no case matched.
            weapon[playerID] += " " + Pdata.GetPrimaryWeaponsBought(Pdata.PrimaryWeaponEquipped);

        switch (Pdata.FrontSlotEquipped) {
            case (sbyte)FrontSlotItemManager.Slots.Ram:
                front[playerID] = "front ram";
                break;
            case (sbyte)FrontSlotItemManager.Slots.Blade:
                front[playerID] = "front grinder";
                break;
            case (sbyte)FrontSlotItemManager.Slots.FrontMountedGrappleHook:
                front[playerID] = "grappling hook";
                break;
            case (sbyte)FrontSlotItemManager.Slots.DrainerHook:
                front[playerID] = "drainer hook";
                break;
            case (sbyte)FrontSlotItemManager.Slots.FrontMountedCollector:
                front[playerID] = "scrap collector";
                break;
            case (sbyte)FrontSlotItemManager.Slots.AirIntake:
                front[playerID] = "air intake front";
                break;
            case (sbyte)FrontSlotItemManager.Slots.StickyBomb:
                front[playerID] = "sticky bombs";
                break;
        }
        front[playerID] += " " + Pdata.GetFrontUpgradesBought(Pdata.FrontSlotEquipped);

        switch (Pdata.RearSlotEquipped) {
            case (sbyte)RearSlotItemManager.Slots.EngineBoost:
                rear[playerID] = "boost";
                break;
            case (sbyte)RearSlotItemManager.Slots.RearMines:
                rear[playerID] = "rear explosives";
                break;
            case (sbyte)RearSlotItemManager.Slots.RepairKit:
                rear[playerID] = "repair kit";
                break;
            case (sbyte)RearSlotItemManager.Slots.Armor:
                rear[playerID] = "armor rear";
                break;
            case (sbyte)RearSlotItemManager.Slots.PressureTanks:
                rear[playerID] = "pressure tanks reat";
                break;
            case (sbyte)RearSlotItemManager.Slots.TeslaCoil:
                rear[playerID] = "tesla secondary";
                break;
        }
        rear[playerID] += " " + Pdata.GetRearUpgradesBought(Pdata.RearSlotEquipped);

        switch (Pdata.TopSlotEquipped) {
            case (sbyte)TopSlotItemManager.Slots.GliderWings:
                top[playerID] = "glider wings";
                break;
            case (sbyte)TopSlotItemManager.Slots.Shield:
                top[playerID] = "shield";
                break;
            case (sbyte)TopSlotItemManager.Slots.Magnet:
                top[playerID] = "magnet";
                break;
            case (sbyte)TopSlotItemManager.Slots.Armor:
                top[playerID] = "top armor";
                break;
            case (sbyte)TopSlotItemManager.Slots.PressureTanks:
                top[playerID] = "pressure tanks top";
                break;
            case (sbyte)TopSlotItemManager.Slots.BulletTime:
                top[playerID] = "bullet time";
                break;
            case (sbyte)TopSlotItemManager.Slots.Hangar:
                top[playerID] = "drone yard";
                break;
        }
        top[playerID] += " " + Pdata.GetTopUpgradesBought(Pdata.TopSlotEquipped);

        switch (Pdata.BottomSlotEquipped) {
            case (sbyte)BottomSlotItemManager.Slots.RamSides:
                bottom[playerID] = "ram side";
                break;
            case (sbyte)BottomSlotItemManager.Slots.Blades:
                bottom[playerID] = "grinder side";
                break;
            case (sbyte)BottomSlotItemManager.Slots.Mines:
                bottom[playerID] = "underbody explosive";
                break;
            case (sbyte)BottomSlotItemManager.Slots.AirIntake:
                bottom[playerID] = "air intake";
                break;
            case (sbyte)BottomSlotItemManager.Slots.PressureTanks:
                bottom[playerID] = "pressure tanks side";
                break;
            case (sbyte)BottomSlotItemManager.Slots.Plow:
                bottom[playerID] = "blast wave";
                break;
        }
        bottom[playerID] += " " + Pdata.GetBottomUpgradesBought(Pdata.BottomSlotEquipped);

        // Armor is stored as the raw equipped value, with no label or count.
        armor[playerID] = Pdata.ArmorEquipped.ToString();
    }

    void GenerateDataPoint() {
        DataPoint point = new DataPoint();

        point.TimeSinceLevelLoad = Time.timeSinceLevelLoad;
        point.FrontBack = PlayerInformation.HighestProgress;
        // A missing player contributes 0 to health, pressure and speed, so single-player rows show
        // zeros in the P2 columns.
        point.Health_P1 = PlayerInformation.playerOne == null ? 0.0f : PlayerInformation.playerOne.Health;
        point.Health_P2 = PlayerInformation.playerTwo == null ? 0.0f : PlayerInformation.playerTwo.Health;
        point.Pressure_P1 = PlayerInformation.playerOne == null ? 0.0f : PlayerInformation.playerOne.Pressure;
        point.Pressure_P2 = PlayerInformation.playerTwo == null ? 0.0f : PlayerInformation.playerTwo.Pressure;
        point.V1 = PlayerInformation.playerOne == null ? 0.0f : PlayerInformation.playerOne.Speed;
        point.V2 = PlayerInformation.playerTwo == null ? 0.0f : PlayerInformation.playerTwo.Speed;
        point.Gold = LevelInfo.Instance.GoldCollectedCount;
        point.EnemyCount = _enemiesOnScreen;
        point.MaxEnemyHealth = _maxEnemyHealth;
        point.ProjectilesOnScreen = _projectilesOnScreen;

        _data.Add(point);

        // DPS is total damage divided by _loggedTime; 300 damage at 12 s gives 25. Each row
        // overwrites it, so the file holds the value from the last row.
        _dps1 = (LevelInfo.Instance.DamageDealtP1 / _loggedTime).ToString(CultureInfo.InvariantCulture);
        _dps2 = (LevelInfo.Instance.DamageDealtP2 / _loggedTime).ToString(CultureInfo.InvariantCulture);
    }

    void OnDisable() {
        string levelName = SceneManager.GetActiveScene().name;
        // The file name is the scene name plus local time to the minute; WriteAllText replaces an
        // existing file, so two runs of the same level within one minute keep only the later one.
        string path = Application.persistentDataPath + "/" + levelName + "_" + DateTime.Now.ToString("yyyyMMdd_HH_mm") + ".csv";
        string fileContents = string.Empty;

        // Values are wrapped in quotes without escaping, so labels and names must not contain a
        // double quote.
        fileContents += '"' + levelName + '"' + ", " + '"' + _difficulty + '"' + ",\"" + PlayerSpawn.Mode +  "\"\n";
        fileContents += "\"" + DateTime.Now.ToString("dd/MM/yyyy - HH:mm") + "\"\n";
        fileContents += "\"stop cause:\",\"" + _stopCause + "\"\n";
        fileContents += "\"P1_Weapon\", \"" + weapon[0] + "\",\"P2_Weapon\", \"" + weapon[1] + "\"\n";
        fileContents += "\"P1_Front\", \"" + front[0] + "\",\"P2_Front\", \"" + front[1] + "\"\n";
        fileContents += "\"P1_Rear\", \"" + rear[0] + "\",\"P2_Rear\", \"" + rear[1] + "\"\n";
        fileContents += "\"P1_Top\", \"" + top[0] + "\",\"P2_Top\", \"" + top[1] + "\"\n";
        fileContents += "\"P1_Bottom\", \"" + bottom[0] + "\",\"P2_Bottom\", \"" + bottom[1] + "\"\n";
        fileContents += "\"P1_Armor\", \"" + armor[0] + "\",\"P2_Armor\", \"" + armor[1] + "\"\n";

        // DPS values are written unquoted and are already in invariant culture.
        fileContents += "\"P1 DPS\"," + _dps1 + "\n";
        fileContents += "\"P2 DPS\"," + _dps2 + "\n";
        // Header for the twelve values each data row writes; its order must match the row loop
        // below.
        fileContents += "\"Time\",\"FrontBack\",\"Health P1\",\"Health P2\",\"Pressure P1\",\"Pressure P2\",\"V1\",\"V2\",\"Gold\",\"Enemies\",\"Max Enemy Health\",\"Bullets\"\n";
        for (int i = 0; i < _data.Count; i++) {
            // Floats use the invariant culture, so the decimal separator is always a period and
            // adds no extra columns.
            fileContents += _data[i].TimeSinceLevelLoad.ToString(CultureInfo.InvariantCulture) + "," + _data[i].FrontBack.ToString(CultureInfo.InvariantCulture) + "," + _data[i].Health_P1.ToString(CultureInfo.InvariantCulture) + "," + _data[i].Health_P2.ToString(CultureInfo.InvariantCulture) + 
                "," + _data[i].Pressure_P1.ToString(CultureInfo.InvariantCulture) + "," + _data[i].Pressure_P2.ToString(CultureInfo.InvariantCulture) + "," + _data[i].V1.ToString(CultureInfo.InvariantCulture) + "," + _data[i].V2.ToString(CultureInfo.InvariantCulture) + "," + _data[i].Gold.ToString(CultureInfo.InvariantCulture) +"," + _data[i].EnemyCount +
                "," + _data[i].MaxEnemyHealth.ToString(CultureInfo.InvariantCulture) + "," + _data[i].ProjectilesOnScreen + "\n";
        }

        // The whole file is built in memory and written in a single call.
        File.WriteAllText(path, fileContents);
    }

    public void StopLogging(string cause = "stopped") {
        // The cause is stored before Destroy so it is in place when OnDisable writes the file.
        _stopCause = cause;
        // This destroys the singleton's object, which may not be this one. Unity applies Destroy
        // at the end of the frame, and OnDisable then writes the CSV.
        Destroy(GenericSingletonBehaviour<AnalyticsLogger>.Instance.gameObject);
    }
}
