/*
 * Serializable record that relates a Primary and a Secondary primitive under an AlignmentMode,
 * with an Offset, a Reverse flag and the primary's original transform.
 */
using System;

using FennoVan.Core.Data.Primitives;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Alignments
{
  [Serializable]
  public class AlignmentConstraint
  {
    public Transform OriginalPrimaryTransform { get; set; }

    public Primitive Primary { get; set; }

    public Primitive Secondary { get; set; }

    public AlignmentMode Mode { get; set; }

    public double Offset { get; set; }

    public bool Reverse { get; set; }
  }
}
