/// <summary>
/// Enumerates the collider shapes: box, mesh, sphere and cylinder.
/// </summary>
public enum ColliderType { BoxCollider, MeshCollider, SphereCollider, CylinderCollider }
