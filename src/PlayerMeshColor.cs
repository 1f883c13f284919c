/*
 * For player id 1, swaps each mesh material slot that the weapon database maps to a blue variant
 * and leaves unmapped slots unchanged.
 */
using UnityEngine;

public class PlayerMeshColor : IPlayerDiff {

    public override void SetPlayer(int playerId) {
        if (PlayerSpawn.sWeaponDB != null && playerId == 1) {
            MeshRenderer mesh = GetComponent<MeshRenderer>();
            if (mesh != null) {
                for (int i = 0; i < mesh.sharedMaterials.Length; ++i) {
                    var blueMat = PlayerSpawn.sWeaponDB.GetBlueMaterial(mesh.sharedMaterials[i]);
                    if (blueMat != null) {
                        // Reading materials gives this renderer its own copies, so shared
                        // materials on other objects stay unchanged.
                        Material[] mats = mesh.materials;
                        mats[i] = blueMat;
                        mesh.materials = mats;
                    }
                }
            }
        }
    }
}
