// Prefabs of the endless track as the inspector would hold them: a plain straight tile, its gate
// tile with the barn spot and chunk triggers, the barn and a camera arrow.
using UnityEngine;

public static class EndlessPrefabs
{
    public const float TileLength = 150f;
    public const float TileWidth = 12f;

    /// <summary>
    /// A straight tile along local z: begin and end snap points, the ground with its reset key, and a
    /// left and a right navmesh spline with a node every 25 m.
    /// </summary>
    public static GameObject MakeStraightTile()
    {
        return EngineDriver.MakePrefab(BuildTile("StraightTile"));
    }

    /// <summary>
    /// The straight tile with a gate: the barn spot halfway and the trigger that asks for the next
    /// chunk at the barn's entrance.
    /// </summary>
    public static GameObject MakeGateTile()
    {
        GameObject root = BuildTile("GateTile");
        GameObject barnPos = Child(root, "BarnPosition", new Vector3(0, 0, TileLength * 0.5f));
        barnPos.tag = "BarnPosition";

        GameObject next = Child(root, "NextChunkTrigger", new Vector3(0, 1, TileLength * 0.5f - 10f));
        BoxCollider box = next.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(TileWidth, 4, 2);
        next.AddComponent<NextChunkTrigger>().UseEndlessModeManager = true;

        GameObject clear = Child(root, "ClearChunkTrigger", new Vector3(0, 1, TileLength * 0.5f + 10f));
        GateTile gate = root.AddComponent<GateTile>();
        gate.NextChunkTriggerObj = next;
        gate.ClearChunkTriggerObj = clear;
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The barn: a trigger over the road, back and front doors, the spots the buggies are moved
    /// to, the entrance blocker and push area (off until used) and its door, equipment and chicken
    /// sounds in that order.
    /// </summary>
    public static GameObject MakeBarn()
    {
        GameObject root = new GameObject("Barn");
        root.SetActive(false);
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(TileWidth, 6, 8);
        for (int i = 0; i < 3; i++)
            root.AddComponent<AudioSource>();
        BarnBehaviour barn = root.AddComponent<BarnBehaviour>();
        barn.BackBarndoorAnimators = new[] { Child(root, "BackDoor", new Vector3(0, 0, -4)).AddComponent<Animator>() };
        barn.FrontBarndoorAnimators = new[] { Child(root, "FrontDoor", new Vector3(0, 0, 4)).AddComponent<Animator>() };
        barn.SinglePlayerResetPos = Child(root, "SinglePlayerResetPos", Vector3.zero).transform;
        barn.MultiPlayerResetPos1 = Child(root, "MultiPlayerResetPos1", new Vector3(-2, 0, 0)).transform;
        barn.MultiPlayerResetPos2 = Child(root, "MultiPlayerResetPos2", new Vector3(2, 0, 0)).transform;
        barn.BlockingColliderEntrance = Child(root, "BlockingColliderEntrance", new Vector3(0, 0, -4));
        barn.BlockingColliderEntrance.AddComponent<BoxCollider>().size = new Vector3(TileWidth, 6, 1);
        barn.BlockingColliderEntrance.SetActive(false);
        barn.PushForceArea = Child(root, "PushForceArea", new Vector3(0, 0, 6));
        barn.PushForceArea.SetActive(false);
        return EngineDriver.MakePrefab(root);
    }

    public static GameObject MakeCamArrow()
    {
        GameObject root = new GameObject("CamArrow");
        root.SetActive(false);
        root.AddComponent<CameraArrow>().Radius = 40f;
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The tile entries: the straight tile follows itself and every chunk ends in the gate tile.
    /// </summary>
    public static TrackTileEntry MakeTileEntry()
    {
        TrackTileEntry straight = ScriptableObject.CreateInstance<TrackTileEntry>();
        TrackTileEntry gate = ScriptableObject.CreateInstance<TrackTileEntry>();
        straight.TileObject = MakeStraightTile();
        straight.FollowUpTiles = new[] { straight };
        straight.FollowupGate = gate;
        gate.TileObject = MakeGateTile();
        gate.FollowUpTiles = new[] { straight };
        gate.FollowupGate = gate;
        return straight;
    }

    private static GameObject BuildTile(string name)
    {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        Child(root, "SnapPointBegin", Vector3.zero).tag = "SnapPointBegin";
        Child(root, "SnapPoint", new Vector3(0, 0, TileLength)).tag = "SnapPoint";
        GameObject ground = Child(root, "Ground", new Vector3(0, -0.5f, TileLength / 2));
        ground.layer = LayerMask.NameToLayer("Track");
        ground.AddComponent<BoxCollider>().size = new Vector3(TileWidth, 1, TileLength);
        ResetKey key = Child(root, "ResetKey", Vector3.zero).AddComponent<ResetKey>();
        key.DeathPlaneYCoordinate = -20f;
        key.ResetYOffset = 22f;
        for (int side = 0; side < 2; side++)
        {
            GameObject spline = Child(root, side == 0 ? "NavLeft" : "NavRight", Vector3.zero);
            spline.tag = "navmesh";
            PathShape shape = spline.AddComponent<PathShape>();
            shape.leftSpline = side == 0;
            float x = side == 0 ? -TileWidth / 2 : TileWidth / 2;
            for (float z = 0; z <= TileLength; z += 25f)
                shape.PathNodes.Add(new Vector3(x, 0, z));
        }
        return root;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }
}
