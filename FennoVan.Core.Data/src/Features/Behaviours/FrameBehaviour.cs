/*
 * Frame settings: two axes (Z and X by default), reversal flags and an Offset transform that
 * starts at identity.
 */
using System;

using FennoVan.Core.Data.Modelling.Joints;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Features.Behaviours
{
  [Serializable]
  public class FrameBehaviour : CreationBehaviour
  {
    public Axis PrimaryAxis { get; set; } = Axis.Z;
    public Axis SecondaryAxis { get; set; } = Axis.X;

    public bool ReversePrimary { get; set; }
    public bool ReverseSecondary { get; set; }

    public Transform Offset { get; set; } = Transform.Identity;

    /// <summary>
    /// Replaces the memberwise-copied Offset with Offset.Clone() so the two objects don't share it.
    /// </summary>
    public override object Clone()
    {
      var clone = (FrameBehaviour)base.Clone();

      clone.Offset = Offset.Clone();

      return clone;
    }
  }
}
