/// <summary>
/// Primary weapons by their index in WeaponDatabase.PrimaryWeapons, as saves store them
/// (AchievementManager reads index 5 as the tesla gun).
/// </summary>
public enum WeaponId
{
    Mechgun = 0,
    Raygun = 1,
    Bluderbuss = 2,
    Flamethrower = 3,
    Laser = 4,
    Tesla = 5,
    Missile = 6,
    Mortar = 7,
    Sawblade = 8
}
