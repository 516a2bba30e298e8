/*
 * Coupling kinds, each with a Description attribute that gives its display text.
 */
namespace FennoVan.Core.Data.Modelling.Joints.Couplings
{
  public enum CouplingTypes
  {
    [System.ComponentModel.Description("Joint Coupling")]
    JointCoupling,
    [System.ComponentModel.Description("Loop Coupling")]
    LoopCoupling
  }
}
