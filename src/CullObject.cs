/*
 * Serializable cull record: front/back meter range, renderer and visible-bucket count.
 */
using System;
using UnityEngine;

[Serializable]
public struct CullObject
{
    public float FrontBackBeginMeters;
    public float FrontBackEndMeters;
    public MeshRenderer Renderer;
    public ushort CurrentlyVisibleInNumberOfBuckets;
}
