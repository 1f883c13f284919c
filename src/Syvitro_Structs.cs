/// <summary>
/// Serializable structs pairing red and blue weapon materials, and grouping per-level weapon
/// prefabs with two sprites and endless-level availability.
/// </summary>
[System.Serializable]
public struct WeaponColorMaterials
{
	public UnityEngine.Material RedMaterial;
	public UnityEngine.Material BlueMaterial;
}

[System.Serializable]
public struct WeaponPrefab
{
	public UnityEngine.GameObject[] LevelPrefabs;
	public UnityEngine.Sprite SidegradeIcon;
	public UnityEngine.Sprite BannerSprite;
	public int[] AvailableInEndlessLevel;
}
