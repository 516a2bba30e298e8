/*
 * Names why graphics for objects are requested: none, or autoscaling.
 */
namespace GARSALIA.GraphicsPanes
{
    internal enum GetGraphicsForObjectsReason
    {
        None,
        Autoscale
    }
}
