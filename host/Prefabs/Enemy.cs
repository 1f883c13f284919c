// A minimal enemy vehicle as its prefab would be (the enemies' own prefabs are issue 13's): AIBase
// with its movement keys, the vehicle controller, Damageable, a rigidbody and a collider.
using UnityEngine;

public static class Enemy
{
    public static GameObject Make()
    {
        GameObject root = new GameObject("hornet");
        root.SetActive(false);
        root.tag = "enemy";
        root.layer = LayerMask.NameToLayer("Vehicle");
        root.AddComponent<Rigidbody>();
        root.AddComponent<BoxCollider>().size = new Vector3(2, 1, 3);
        Damageable health = root.AddComponent<Damageable>();
        health.InitialHealth = 20;
        health.Health = 20;
        VehicleControler vc = root.AddComponent<VehicleControler>();
        vc.TorqueToSpeed = new AnimationCurve(new Keyframe(0f, 1200f), new Keyframe(120f, 0f));
        vc.MaxSteeringAngle = 30f;
        vc.Wheel_FL = Wheel(root, "Wheel_FL", new Vector3(-0.9f, 0.4f, 1.2f));
        vc.Wheel_FR = Wheel(root, "Wheel_FR", new Vector3(0.9f, 0.4f, 1.2f));
        vc.Wheel_BL = Wheel(root, "Wheel_BL", new Vector3(-0.9f, 0.4f, -1.2f));
        vc.Wheel_BR = Wheel(root, "Wheel_BR", new Vector3(0.9f, 0.4f, -1.2f));
        root.AddComponent<AIMovementKeys>();
        root.AddComponent<AIBase>();
        return EngineDriver.MakePrefab(root);
    }

    static WheelCollider Wheel(GameObject root, string name, Vector3 localPosition)
    {
        GameObject wheel = new GameObject(name);
        wheel.transform.SetParent(root.transform, false);
        wheel.transform.localPosition = localPosition;
        WheelCollider collider = wheel.AddComponent<WheelCollider>();
        collider.radius = 0.4f;
        collider.suspensionDistance = 0.3f;
        return collider;
    }

    /// <summary>The behaviour prefab NPCSpawn copies the keys from: hold ahead of the players, mid-track.</summary>
    public static GameObject Behaviour()
    {
        GameObject root = new GameObject("hornet_default");
        root.SetActive(false);
        AIMovementKeys keys = root.AddComponent<AIMovementKeys>();
        keys.FrontBackOverTime = AnimationCurve.Linear(0, 0.3f, 10, 0.3f);
        keys.LeftRightOverTime = AnimationCurve.Linear(0, 0.5f, 10, 0.5f);
        keys.ShootingOverTime = AnimationCurve.Linear(0, 0, 10, 0);
        keys.LeftRightClamp = new Vector2(0, 1);
        return EngineDriver.MakePrefab(root);
    }
}
