/*
 * Alignment that also implements IMeasurable, holding input keys, a reference target group key, a
 * nullable validity flag, the fit result and the BestFitBehaviour whose flags pick the fitted
 * components.
 */
using System;
using System.Collections.Generic;

using FennoVan.Core.Data.Features.Behaviours;
using FennoVan.Core.Data.Fitting;
using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Alignments
{
  [Serializable]
  public class BestFitAlignment : Alignment, IMeasurable
  {
    public List<BfKey> Inputs { get; set; } = new List<BfKey>();
    public BfKey ReferenceTargetGroup { get; set; }

    public bool? IsValid { get; set; }

    public FitResult FitResult { get; set; }

    public BestFitBehaviour Behaviour { get; set; }
  }
}
