/*
 * Creation behaviour with one flag each for X, Y, Z, Rx, Ry, Rz and scale; the six axis flags
 * start true and FitScale starts false, and all are bools, so the inherited memberwise Clone
 * copies them fully.
 */
using System;

using FennoVan.Core.Data.Modelling.Joints;

using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Features.Behaviours
{
  [Serializable]
  public class BestFitBehaviour : CreationBehaviour
  {
    public bool FitX     { get; set; } = true;
    public bool FitY     { get; set; } = true;
    public bool FitZ     { get; set; } = true;
    public bool FitRx    { get; set; } = true;
    public bool FitRy    { get; set; } = true;
    public bool FitRz    { get; set; } = true;
    public bool FitScale { get; set; }
  }
}
