/*
 * Constraint with a crossing flag, a required line count and a tilt angle, which are false or zero
 * by default.
 */
using System;

namespace FennoVan.Core.Data.Features.Constraints
{
  [Serializable]
  public class ThickConstraint : FeatureConstraint
  {
    public bool   Crossing              { get; set; }
    public int    RequiredNumberOfLines { get; set; }
    public double TiltAngle             { get; set; }
  }
}
