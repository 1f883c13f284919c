/*
 * Enumerates mesh edit modes: vertices, faces or edges, with vertices as the default zero.
 */
using UnityEngine;

public enum MUtil_MeshEditMode
{
    vertices,
    faces,
    edges
}
