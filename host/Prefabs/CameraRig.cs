// The level's game camera rig as the inspector holds it: the camera target, the following camera under it (its shaker and camera one level down), the camera arrow manager beside it, and the track's camera arrows.
using UnityEngine;

public static class CameraRig
{
    /// <summary>
    /// Adds the rig to the target object (built inactive by the caller): CameraTarget on it, the
    /// FollowTargetCamera under it, and below that the camera with its CameraShake, so the shake's
    /// offset and the follow position do not overwrite each other. The arrow manager stands on its
    /// own object, since the track factory parents the arrows it generates under it and the target
    /// moves every frame. A null camera makes one tagged MainCamera.
    /// </summary>
    public static FollowTargetCamera Build(GameObject target, Camera cam)
    {
        target.AddComponent<CameraTarget>();
        new GameObject("CameraArrowManager").AddComponent<CameraArrowManager>();
        GameObject holder = new GameObject("FollowTargetCamera");
        holder.transform.SetParent(target.transform, false);
        if (cam == null)
        {
            GameObject go = new GameObject("GameCamera");
            go.tag = "MainCamera";
            cam = go.AddComponent<Camera>();
        }
        cam.transform.SetParent(holder.transform, false);
        cam.transform.localPosition = Vector3.zero;
        cam.transform.localRotation = Quaternion.identity;
        FollowTargetCamera follow = holder.AddComponent<FollowTargetCamera>();
        follow.Cam = cam;
        follow.Shaker = cam.gameObject.AddComponent<CameraShake>();
        return follow;
    }

    /// <summary>
    /// A camera arrow on the track: where the camera sits from the target (direction), how far it
    /// leads in the driving direction (offset), and how far from it its influence reaches.
    /// </summary>
    public static CameraArrow Arrow(GameObject parent, Vector3 position, Vector3 direction, float offset, float radius)
    {
        GameObject go = new GameObject("CameraArrow");
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        CameraArrow arrow = go.AddComponent<CameraArrow>();
        arrow.data = new CameraArrow.CameraArrowData(offset, direction, 0f);
        arrow.Radius = radius;
        return arrow;
    }
}
