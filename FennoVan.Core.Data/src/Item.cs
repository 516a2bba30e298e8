using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Core.Data.Interfaces;
using FennoVan.Core.Data.Primitives;
using FennoVan.Core.Data.Sales;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Collision;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data
{
  /// <summary>
  /// Base of every stored item: key, name and sales info (the data twin of the model Item).
  /// </summary>
  [Serializable]
  public class Item
  {
    public BfKey Id { get; set; } = new BfKey(Guid.NewGuid());

    public string Name { get; set; }

    public SalesInfo SalesInfo { get; set; }

    /// <summary>
    /// Member-wise copy; subclasses copy their lists and mutable members on top.
    /// </summary>
    public virtual Item Clone()
    {
      return (Item)MemberwiseClone();
    }
  }

  /// <summary>
  /// An item that is drawn: placement, look and its primitives.
  /// </summary>
  [Serializable]
  public class VisualItem : Item, ISnapable
  {
    public Transform Transform { get; set; } = Transform.Identity;
    public Color Color { get; set; }
    public Material Material { get; set; } = Material.CreateNormalMaterial();
    public bool IsVisible { get; set; } = true;
    public bool IsTransparent { get; set; }
    public bool ShowCoordinatesFrame { get; set; }
    public bool CanDrag { get; set; } = true;
    public VisibilityStyle VisibilityStyle { get; set; }
    public GraphicLayer Layer { get; set; }
    public BfKey PhysicalParent { get; set; }
    public Alignments.Alignment Alignment { get; set; }
    public List<Primitive> Primitives { get; set; } = new List<Primitive>();
    public List<Primitive> SnappingPrimitives { get; set; } = new List<Primitive>();

    public override Item Clone()
    {
      var clone = (VisualItem)base.Clone();
      clone.Transform = Transform?.Clone();
      clone.Color = Color?.Clone();
      clone.Primitives = Primitives?.Select(p => (Primitive)p.Clone()).ToList();
      clone.SnappingPrimitives = SnappingPrimitives?.Select(p => (Primitive)p.Clone()).ToList();
      return clone;
    }
  }

  /// <summary>
  /// A visual item with mass and a collider.
  /// </summary>
  [Serializable]
  public class PhysicalItem : VisualItem
  {
    public double Mass { get; set; }
    public Vector CenterOfGravity { get; set; }
    public ColliderType ColliderType { get; set; }
    public bool IsColliderEnabled { get; set; } = true;
    public double ColliderClearance { get; set; }
    public bool IgnoreFloorCollisions { get; set; }
    public List<BfKey> CollisionsToIgnore { get; set; } = new List<BfKey>();

    public override Item Clone()
    {
      var clone = (PhysicalItem)base.Clone();
      clone.CenterOfGravity = CenterOfGravity?.Clone();
      clone.CollisionsToIgnore = CollisionsToIgnore?.ToList();
      return clone;
    }
  }

  /// <summary>
  /// A named group of items.
  /// </summary>
  [Serializable]
  public class Group : Item
  {
    public List<Item> Children { get; set; } = new List<Item>();
  }

  /// <summary>
  /// The root of a stored cell: one list per kind of item.
  /// </summary>
  [Serializable]
  public class Repository : Item
  {
    public List<Item> Lights { get; set; } = new List<Item>();
    public List<Item> Parts { get; set; } = new List<Item>();
    public List<Item> Fixtures { get; set; } = new List<Item>();
    public List<Item> CellItems { get; set; } = new List<Item>();
    public List<Item> Features { get; set; } = new List<Item>();
    public List<Item> Machines { get; set; } = new List<Item>();
    public List<Item> Sensors { get; set; } = new List<Item>();
    public List<Item> Programs { get; set; } = new List<Item>();
    public List<Item> SecurityDevices { get; set; } = new List<Item>();
    public List<Item> Targets { get; set; } = new List<Item>();
    public List<Item> Workspaces { get; set; } = new List<Item>();
    public List<Item> Measurements { get; set; } = new List<Item>();
    public List<Item> ReportItems { get; set; } = new List<Item>();
  }
}
