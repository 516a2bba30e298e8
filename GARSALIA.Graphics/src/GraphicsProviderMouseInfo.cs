using System;
using System.Collections.Generic;
using System.Linq;

using GARSALIA.CAD;
using GARSALIA.Core;

namespace GARSALIA.Graphics
{
  #region Selection of entities in graphics

  /// <summary>
  /// Encapsulates a mouse selection method action.
  /// Defines what mouse button/control keys combination selects entity in graphics
  /// or gets mouse processed by graphics.
  /// </summary>
  public struct GraphicalSelectionMethod
  {
    public GraphicalSelectionMethod(bool LeftButton, bool RightButton,
                                    bool ControlKey, bool ShiftKey, bool AltKey) : this()
    {
      this.LeftButton = LeftButton;
      this.RightButton = RightButton;
      this.ControlKey = ControlKey;
      this.ShiftKey = ShiftKey;
      this.AltKey = AltKey;
    }

    /// <summary>
    /// Shared presets exposed as mutable static fields; a struct copy is returned on each read.
    /// </summary>
    public static GraphicalSelectionMethod LeftClick = new GraphicalSelectionMethod(true , false, false, false, false);
    public static GraphicalSelectionMethod RightClick = new GraphicalSelectionMethod(false, true, false, false, false);
    public static GraphicalSelectionMethod ShiftLeftClick = new GraphicalSelectionMethod(true, false, false, true, false);
    public static GraphicalSelectionMethod ControlLeftClick = new GraphicalSelectionMethod(true, false, true, false, false);
    public static GraphicalSelectionMethod AltLeftClick = new GraphicalSelectionMethod(true, false, false, false, true);
    public static GraphicalSelectionMethod ShiftControlLeftClick = new GraphicalSelectionMethod(true, false, true, true, false);

    /// <summary>
    /// Prints the current mouse selection method. "" means disabled.
    /// </summary>
    public override string ToString()
    {
      // No buttons or keys gives "", which is how a disabled method prints.
      string retVal = "";
      if (LeftButton)
        retVal += "Left+";
      if (RightButton)
        retVal += "Right+";
      if (ControlKey)
        retVal += "Control+";
      if (ShiftKey)
        retVal += "Shift+";
      if (AltKey)
        retVal += "Alt+";
      // Removes the trailing '+', so Shift plus Left prints "Left+Shift".
      if (retVal.Length > 0 && retVal.Last() == '+')
        retVal = retVal.Substring(0, retVal.Length - 1);

      return retVal;
    }

    /// <summary>
    /// Compares all five flags, so two methods are equal only when buttons and keys match exactly.
    /// </summary>
    public static bool operator ==(GraphicalSelectionMethod lhs, GraphicalSelectionMethod rhs)
    {
      return ((lhs.LeftButton == rhs.LeftButton) &&
             (lhs.RightButton == rhs.RightButton) &&
             (lhs.ControlKey == rhs.ControlKey) &&
             (lhs.ShiftKey == rhs.ShiftKey) &&
             (lhs.AltKey == rhs.AltKey));
    }

    public static bool operator !=(GraphicalSelectionMethod lhs, GraphicalSelectionMethod rhs)
    {
      return !(lhs == rhs);
    }


    public override bool Equals(object obj)
    {
      // Falls back to the default value-type equality, not the == operator above.
      return base.Equals(obj);
    }


    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Is left mouse button used for this selection method?
    /// </summary>
    public bool LeftButton { get; private set; }

    /// <summary>
    /// Is right mouse button used for this selection method?
    /// </summary>
    public bool RightButton { get; private set; }

    /// <summary>
    /// Is control key used for this selection method?
    /// </summary>
    public bool ControlKey { get; private set; }

    /// <summary>
    /// Is shift key used for this selection method?
    /// </summary>
    public bool ShiftKey { get; private set; }

    /// <summary>
    /// Is alt key used for this selection method?
    /// </summary>
    public bool AltKey { get; private set; }    
  }

  /// <summary>
  /// Stores information about entities that underlay a mouse click.
  /// The function raising the even is responsible for setting the appropriate
  /// fields.
  /// </summary>
  public class SelectedEntityInfo
  {
    /// <summary>
    /// Selected entity as represented in the graphics engine.
    /// </summary>
    public IGraphicsEntity Entity;
  }

  /// <summary>
  /// Stores information included on a pointcloud entity during graphical selection
  /// Overrides the selection info class.
  /// </summary>
  public class SelectedCloudPointsInfo : SelectedEntityInfo
  {
    /// <summary>
    /// All of the points in the selection that meet the criteria of the selection method.
    /// </summary>
    public IList<NPoint> Points;

    /// <summary>
    /// All of the index locations of those points within the cloud.
    /// </summary>
    public IList<ulong> PointIndices;

    /// <summary>
    /// Both lists start empty rather than null, so selection handlers can add to them directly.
    /// </summary>
    public SelectedCloudPointsInfo()
      : base()
    {
      Points = new List<NPoint>();
      PointIndices = new List<ulong>();
    }
  }

  /// <summary>
  /// Stores information about a CAD model entity during graphical selection.  
  /// Overrides the SelectedEntityInfo class. 
  /// </summary>
  public class SelectedCADModelInfo : SelectedEntityInfo
  {
    /// <summary>
    /// Point on the model, in the model's coordinate system.
    /// </summary>
    public NVector SelectedPointOnModel { get; set; }

    /// <summary>
    /// Normal vector on the model face, in the model's coordinate system.
    /// </summary>
    public NUnitVector SelectedNormalOnModel { get; set; }

    /// <summary>
    /// If not null, then the selection result was on a subentity that was
    /// its own graphic entity instance (ie PMI text or Dimension annotation)
    /// </summary>
    public IGraphicsCADModelEntity SubEntity { get; set; }

    /// <summary>
    /// If not null, the selected subentity in the model.  Is disjoint with 'subEntity'
    /// </summary>
    public CADEdgePoint EdgePoint { get; set; }
  }

  /// <summary>
  /// Stores information about the mesh entity used during a graphical selection operation.
  /// Overrides the SelectedEntityInfo class.
  /// </summary>
  public class SelectedMeshInfo : SelectedEntityInfo
  {
    /// <summary>
    /// Index of the selected vertex withing corresponding mesh.
    /// </summary>
    public ulong SelectedVertexIndex { get; set; }

    /// <summary>
    /// Selected world space vertex.
    /// </summary>
    public NPoint SelectedVertex { get; set; }

  }

#endregion

  #region Window 2D coordinate system stuffs

  /// <summary>
  /// Field corner aligned rectangle coordinates in windowing coordinate system units.
  /// Extent in world coordinates.
  /// (0,0)---------------(0, WindowWidth)
  /// -----------------------------------
  /// -----------------------------------
  /// ---------window@screen --- coordinates
  /// -----------------------------------
  /// -----------------------------------
  /// (WindowHeight,0)-----(WindowHeight, WindowWidth)
  /// </summary>
  public struct WindowRect
  {
    /// <summary>
    /// Floats in windowing units; nothing enforces Left &lt;= Right or Top &lt;= Bottom.
    /// </summary>
    public float Left { get; set; }

    public float Right { get; set; }

    public float Bottom { get; set; }

    public float Top { get; set; }
  }

  /// <summary>
  /// Represents a 4x1 position vector [x,y,0,1] in windowing
  /// field corner layout. 
  /// (0,0)---------------(0, WindowWidth)
  /// -----------------------------------
  /// ----[x,y,0,1] position vector-
  /// ---------window@screen --- coordinates
  /// -----------------------------------
  /// -----------------------------------
  /// (WindowHeight,0)-----(WindowHeight, WindowWidth)
  /// </summary>
  public struct WindowPos
  {
    /// <summary>
    /// Lower-case names differ from WindowRect's style; ConvertWorldToWindow sets these members.
    /// </summary>
    public float x { get; set; }

    public float y { get; set; }
  }

#endregion
}
