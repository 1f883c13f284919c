/*
 * Keeps a static list of enabled camera arrows and exposes each arrow's camera direction in two
 * derived forms, a horizontal part and a side-view projection; enabling a component adds it to
 * AllArrows once and disabling removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraArrow : MonoBehaviour
{
    public static List<CameraArrow> AllArrows = new List<CameraArrow>();

    [Serializable]
    public struct CameraArrowData
    {
        public float PosOffsetInDrivingDirection;
        public Vector3 CamDirection;
        public float Height;

        public CameraArrowData(float offset, Vector3 dir, float height)
        {
            PosOffsetInDrivingDirection = offset;
            CamDirection = dir;
            Height = height;
        }
    }

    public Vector3 FlatDirection
    {
        get
        {
            return new Vector3(data.CamDirection.x, 0, data.CamDirection.z);
        }
    }

    public Vector3 ProjectedDirection
    {
        get
        {
            // Folds the horizontal length into z and keeps the vertical part, e.g. CamDirection
            // (3, 2, 4) gives (0, 2, 5).
            return new Vector3(0, data.CamDirection.y, FlatDirection.magnitude);
        }
    }

    public CameraArrowData data;
    public float Radius;

    void OnEnable()
    {
        if (!AllArrows.Contains(this)) AllArrows.Add(this);
    }

    void OnDisable()
    {
        if (AllArrows.Contains(this)) AllArrows.Remove(this);
    }
}
