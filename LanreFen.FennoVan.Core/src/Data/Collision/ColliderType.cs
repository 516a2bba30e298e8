/*
 * Lists collider kinds; an unset ColliderType field defaults to Kinematic, value zero.
 */
namespace LanreFen.FennoVan.Core.Data.Collision
{
    public enum ColliderType
    {
        Kinematic,
        Static,
        Dynamic,
        Automatic,
        Box,
        External,
        Capsule,
        NoCollider,
        AABB
    }
}
