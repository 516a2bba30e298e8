/*
 * Display contract where identity, name and layer are read-only, while primitives, transform,
 * material, style, color, visibility, transparency, frame display and physical parent can be set.
 */
using System.Collections.Generic;

using FennoVan.Core.Data.Primitives;

using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Interfaces
{
  public interface IVisual
  {
    #region Properties
    BfKey Id { get; }

    string Name { get; }

    /// <summary>
    /// A GraphicLayer value may combine several flags.
    /// </summary>
    GraphicLayer Layer { get; }

    List<Primitive> Primitives { get; set; }

    Transform Transform { get; set; }

    Material Material { get; set; }

    VisibilityStyle VisibilityStyle { get; set; }
    
    Color Color { get; set; }
    
    bool IsVisible { get; set; }
    
    bool IsTransparent { get; set; }

    bool ShowCoordinatesFrame { get; set; }

    BfKey PhysicalParent { get; set; }
    #endregion
  }
}
