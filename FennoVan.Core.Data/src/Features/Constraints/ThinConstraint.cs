/*
 * Like ThickConstraint but without TiltAngle: a crossing flag and a required line count.
 */
using System;

namespace FennoVan.Core.Data.Features.Constraints
{
  [Serializable]
  public class ThinConstraint : FeatureConstraint
  {
    public bool Crossing { get; set; }
    public int RequiredNumberOfLines { get; set; }
  }
}
