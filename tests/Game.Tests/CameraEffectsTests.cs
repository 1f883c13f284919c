using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    public class CameraEffectsTests
    {
        /// <summary>
        /// The level's camera rig as the scene holds it: the camera target, the following camera
        /// holder under it and the world's camera (with its shaker) under that; the camera arrow
        /// manager beside it.
        /// </summary>
        static FollowTargetCamera CameraRig()
        {
            CameraArrow.AllArrows.Clear();
            CameraTarget.OnPlayerUpdateSectorPosition = (a, b) => { };
            new GameObject("CameraArrowManager").AddComponent<CameraArrowManager>();
            GameObject target = new GameObject("CameraTarget");
            target.AddComponent<CameraTarget>();
            GameObject holder = new GameObject("FollowTargetCamera");
            holder.SetActive(false);
            holder.transform.SetParent(target.transform, false);
            Camera cam = FollowTargetCamera.GameCamera;
            cam.transform.SetParent(holder.transform, false);
            cam.transform.localPosition = Vector3.zero;
            cam.transform.localRotation = Quaternion.identity;
            FollowTargetCamera follow = holder.AddComponent<FollowTargetCamera>();
            follow.Cam = cam;
            follow.Shaker = cam.gameObject.AddComponent<CameraShake>();
            holder.SetActive(true);
            return follow;
        }

        static CameraArrow Arrow(Vector3 position, Vector3 direction, float offset, float radius)
        {
            CameraArrow arrow = new GameObject("CameraArrow").AddComponent<CameraArrow>();
            arrow.transform.position = position;
            arrow.data = new CameraArrow.CameraArrowData(offset, direction, 0f);
            arrow.Radius = radius;
            return arrow;
        }

        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        static void Near(Color expected, Color actual)
        {
            Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.02f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void TheCameraFollowsThePlayersAlongTheTrackThroughTheArrowsAndShakesOnHits()
        {
            VehicleWorld.Fresh();
            FollowTargetCamera follow = CameraRig();
            Arrow(new Vector3(0f, 5f, -10f), new Vector3(0f, 8f, -12f), 0f, 40f);
            Arrow(new Vector3(0f, 15f, 30f), new Vector3(0f, 12f, -6f), 2f, 40f);
            VehicleWorld.Spawn(true);
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            p1.GetComponent<Rigidbody>().useGravity = false;
            p2.GetComponent<Rigidbody>().useGravity = false;
            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            EngineDriver.RunFrames(2);

            // Both buggies at the start: the target sits between them at the height of the arrows'
            // blend; the arrow 10 m away weighs (1 - 10/40)^2, the one 30 m away (1 - 30/40)^2.
            Transform target = follow.transform.parent;
            Near(new Vector3(0f, 0.9f * 5f + 0.1f * 15f, 0f), target.position);
            Near(0.9f * new Vector3(0f, 8f, -12f) + 0.1f * new Vector3(0f, 12f, -6f) + new Vector3(0f, 0f, 0.1f * 2f), follow.transform.localPosition);
            Assert.True(Vector3.Angle(target.position - follow.transform.position, follow.transform.forward) < 0.5f);

            // They drive on: the target follows their average across and along the track, where both
            // arrows weigh the same.
            p1.transform.position = new Vector3(-12f, 0.2f, 10f);
            p2.transform.position = new Vector3(4f, 0.2f, 10f);
            EngineDriver.RunFrames(2);
            Near(new Vector3(-4f, 10f, 10f), target.position);
            Near(new Vector3(0f, 10f, -8f), follow.transform.localPosition);

            // A hit on player one shakes the camera and rumbles player one's pad for a moment.
            Assert.Equal(Vector3.zero, follow.Cam.transform.localPosition);
            p1.GetComponent<Damageable>().Damage(10f, Damageable.DamageType.enemy, false, true);
            EngineDriver.RunFrames(3);
            Assert.True(follow.Cam.transform.localPosition.magnitude > 0.01f);
            Assert.Equal(0.5f, pad.GetVibration(0));
            Assert.Equal(0.5f, pad.GetVibration(1));
            EngineDriver.RunSeconds(1f);
            Assert.Equal(Vector3.zero, follow.Cam.transform.localPosition);
            Assert.Equal(0f, pad.GetVibration(0));
            VehicleWorld.AssertNoExceptions();
        }

        static GameObject Box(string name, string layer, Vector3 center, Vector3 size)
        {
            GameObject go = new GameObject(name);
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = center;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        [Fact]
        public void TheKillCamFindsAFreeAngleOnTheDestroyedBuggyAndZoomsIn()
        {
            VehicleWorld.Fresh();
            FollowTargetCamera follow = CameraRig();
            Arrow(new Vector3(0f, 5f, 0f), new Vector3(0f, 8f, -12f), 0f, 40f);
            // The kill cam: a pitch axis tilted 30 degrees down, the camera 8 m back on it, off.
            GameObject rig = new GameObject("KillCamera");
            rig.SetActive(false);
            KillCamera kill = rig.AddComponent<KillCamera>();
            GameObject pitch = new GameObject("PitchAxis");
            pitch.transform.SetParent(rig.transform, false);
            pitch.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
            GameObject killCam = new GameObject("KillCam");
            killCam.transform.SetParent(pitch.transform, false);
            killCam.transform.localPosition = new Vector3(0f, 0f, -8f);
            kill.KillCam = killCam.AddComponent<Camera>();
            killCam.SetActive(false);
            kill.PitchAxis = pitch.transform;
            kill.TestWithMask = LayerMask.GetMask("Default", "Track", "Walls");
            kill.MoveInSpeed = 1f;
            kill.ProbingAngles = new float[] { 0f, 180f };
            rig.SetActive(true);
            // The pause menu's fail panel, shown when the last buggy dies.
            GameMenuInput.instance.DeathPanel = new GameObject("DeathPanel");
            GameMenuInput.instance.Wasted_Text = new GameObject("Wasted_Text");
            VehicleWorld.Spawn(false);
            PlayerInformation p1 = PlayerInformation.playerOne;
            p1.GetComponent<Rigidbody>().useGravity = false;
            // A wall blocks the view from behind; ahead lies only a loose piece of debris.
            Box("Wall", "Walls", new Vector3(-4f, 5f, -4f), new Vector3(20f, 10f, 0.5f));
            Box("Debris", "Debris", new Vector3(-4f, 2f, 3.2f), new Vector3(2f, 2f, 0.5f));
            EngineDriver.RunFrames(2);

            p1.GetComponent<Damageable>().Damage(500f, Damageable.DamageType.enemy);
            // The death sequence runs in slow motion until the buggy blows up.
            for (int i = 0; i < 600 && rig.transform.parent == null; i++)
            {
                EngineDriver.RunFrame();
            }
            // The buggy blew up: the kill cam hangs on it, looking from the front.
            Assert.Same(p1.transform, rig.transform.parent);
            Assert.True(Vector3.Angle(Vector3.back, killCam.transform.forward - Vector3.Project(killCam.transform.forward, Vector3.up)) < 1f);
            Assert.False(killCam.activeSelf);
            Assert.Equal(8f, Vector3.Distance(killCam.transform.position, p1.transform.position), 2);
            EngineDriver.RunSeconds(1.1f);
            Assert.True(killCam.activeSelf);
            Assert.False(follow.Cam.gameObject.activeInHierarchy);
            Assert.Same(kill.KillCam, CameraFacingBillboard.sMainCamera);
            // It moves 5 m in along its view within a second.
            EngineDriver.RunSeconds(1.2f);
            Assert.Equal(3f, Vector3.Distance(killCam.transform.position, p1.transform.position), 1);
            VehicleWorld.AssertNoExceptions();
        }
    }
}
