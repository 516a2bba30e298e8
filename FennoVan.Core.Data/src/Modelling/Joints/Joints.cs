/*
 * Joint motion kinds and axes, where Axis defaults to None.
 */
namespace FennoVan.Core.Data.Modelling.Joints
{
  public enum JointMotionType
  {
    Rotational,
    Linear,
    NoJoint
  }

  public enum Axis
  {
    None,
    X,
    Y,
    Z,
    Spherical
  }
}
