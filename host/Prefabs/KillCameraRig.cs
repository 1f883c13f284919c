// The kill camera rig as a level holds it: the KillCamera that PlayerDeath starts when the last player dies, its pitch axis and its own camera (off until it takes over).
using UnityEngine;

public static class KillCameraRig
{
    public static KillCamera Add(GameObject parent)
    {
        GameObject rig = new GameObject("KillCameraRig");
        rig.transform.SetParent(parent.transform, false);
        GameObject pitch = new GameObject("PitchAxis");
        pitch.transform.SetParent(rig.transform, false);
        GameObject cam = new GameObject("KillCam");
        cam.transform.SetParent(pitch.transform, false);
        cam.transform.localPosition = new Vector3(0f, 4f, -8f);
        cam.transform.LookAt(rig.transform.position);
        cam.AddComponent<Camera>();
        cam.SetActive(false);
        KillCamera kill = rig.AddComponent<KillCamera>();
        kill.KillCam = cam.GetComponent<Camera>();
        kill.PitchAxis = pitch.transform;
        kill.TestWithMask = LayerMask.GetMask("Track", "Walls");
        kill.MoveInSpeed = 0.5f;
        kill.ProbingAngles = new float[] { 0f, 45f, -45f, 90f, -90f, 180f };
        kill.ProbingDistances = new float[] { 8f, 12f };
        return kill;
    }
}
