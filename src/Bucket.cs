/*
 * Serializable bucket holding a list of cull object indices stored as ushorts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct Bucket
{
    public List<ushort> CullObjectIndices;
}
