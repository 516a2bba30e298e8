/*
 * Settings for fitting to points: fit type, planar and radial offset modes, a direction flag and
 * an optional locked radius, which is null when unset.
 */
using System;

namespace FennoVan.Core.Data.Features.Behaviours
{
  [Serializable]
  public class FitToPointsBehaviour : CreationBehaviour
  {
    public FitType           FitType           { get; set; }
    public PlanarOffsetMode  PlanarOffsetMode  { get; set; }
    public RadialOffsetMode  RadialOffsetMode  { get; set; }
    public bool              ReverseDirection  { get; set; }
    public double?           LockRadius        { get; set; }
  }
}
