/*
 * Visual, measurable item that combines inputs, validity, a datum name, a creation behaviour, a
 * constraint, a geometry type and a fit result.
 */
using System;
using System.Collections.Generic;

using FennoVan.Core.Data.Fitting;
using FennoVan.Core.Data.Features.Behaviours;
using FennoVan.Core.Data.Features.Constraints;
using FennoVan.Core.Data.Interfaces;

using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Features
{
  [Serializable]
  public class Feature : VisualItem, IMeasurable
  {
    #region Properties
    public List<BfKey> Inputs { get; set; } = new List<BfKey>();

    /// <summary>
    /// Stays null until set, and IMeasurable requires the nullable type.
    /// </summary>
    public bool? IsValid { get; set; }

    public string Datum { get; set; }

    public CreationBehaviour Behaviour { get; set; }

    public FeatureConstraint Constraint { get; set; }

    /// <summary>
    /// Defaults to Auto, the zero member of GeometryType.
    /// </summary>
    public GeometryType Geometry { get; set; }

    public FitResult FitResult { get; set; }
    #endregion
  }
}
