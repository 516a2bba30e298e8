/*
 * Defines the concrete check kinds for a geometric tolerance model. Each is a small subclass that
 * adds its own optional parameters to a shared base check, such as zone type, material modifiers,
 * projected zones, per-unit areas or lengths, directions, outer tolerances and cross-section
 * criteria. Every class with extra fields overrides Set, ToString, Scale and Dump, and each
 * override calls the base version first. Set then copies this level's fields, ToString and Dump
 * append them after the base output, and Scale multiplies only the length-valued ones by the
 * length factor. Copy constructors run the parameterless base constructor and then the virtual
 * Set, so the most derived Set copies every level from the base down.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
  /// <summary>
  /// Composite true-position check that keeps a separate material modifier and projected-zone flag
  /// for the lower tier next to the upper-tier values; these are copied, printed and scaled
  /// independently of GDTCheckTruePosition's same-named fields.
  /// </summary>
  public class GDTCheckCompositeTruePosition : GDTCheckComposite
  {
    #region Properties
    public GDTTruePositionZoneType ZoneType { get; set; } = GDTTruePositionZoneType.Planar;

    /// <summary>Higher Tier</summary>
    public double? ProjectedZone { get; set; } = null;

    /// <summary>Lower Tier</summary>
    public bool? ProjectedZoneLowerTier { get; set; } = null;

    /// <summary>
    /// Length value that Scale multiplies by sLength; it stays null through Set and Scale when
    /// absent.
    /// </summary>
    public double? CrossSectionCriteria { get; set; } = null;

    public GDTMatMod Mod { get; set; } = GDTMatMod.None;

    public GDTMatMod ModLowerTier { get; set; } = GDTMatMod.None;

    #endregion Properties

    public GDTCheckCompositeTruePosition() : base()
    {
    }
    /// <summary>
    /// Set is virtual, so this call reaches the override below, whose base.Set runs first; fields
    /// of every parent level are copied before this level's own.
    /// </summary>
    public GDTCheckCompositeTruePosition(GDTCheckCompositeTruePosition source) : base()
    {
      Set(source);
    }

    /// <summary>
    /// Accepts any GDTBase; reuseMgr is only forwarded to base.Set.
    /// </summary>
    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      // The `as` cast yields null for a null source or one of another class; every `s?.` below
      // then falls back to its default, so Set also acts as a reset.
      var s = source as GDTCheckCompositeTruePosition;

      // With no matching source the zone type becomes Cylindrical, unlike the Planar initializer
      // used by new objects.
      ZoneType = s?.ZoneType ?? GDTTruePositionZoneType.Cylindrical;
      Mod = s?.Mod ?? GDTMatMod.None;
      ModLowerTier = s?.ModLowerTier ?? GDTMatMod.None;
      // For nullable values the `?? null` fallback keeps null as null, so an unset source field
      // clears this one.
      ProjectedZone = s?.ProjectedZone ?? null;
      ProjectedZoneLowerTier = s?.ProjectedZoneLowerTier ?? null;
      CrossSectionCriteria = s?.CrossSectionCriteria ?? null;
    }

    public override string ToString()
    {
      // Appends this level's fields after the base text in a fixed order, with nullable values
      // printed as the literal null; e.g. ProjectedZone 2.5 adds ", ProjectedZone: 2.5" in the
      // current culture's number format.
      return base.ToString()
      + $", ZoneType: {ZoneType}"
      + $", Mod: {Mod}"
      + $", ModLowerTier: {ModLowerTier}"
      + $", ProjectedZone: " + (        ProjectedZone         ?.ToString() ?? "null")
      + $", ProjectedZoneLowerTier: "+ (        ProjectedZoneLowerTier?.ToString() ?? "null")
      + $", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null")
      ;
    }

    /// <summary>
    /// sAngle and reuseMgr only reach base.Scale. Here just the two length fields change:
    /// ProjectedZone 0.5 with sLength 25.4 becomes 12.7, while a null stays null. The enum
    /// modifiers and the bool lower-tier flag are not lengths and keep their values.
    /// </summary>
    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      if (ProjectedZone != null) ProjectedZone = ProjectedZone * sLength;      
      if (CrossSectionCriteria != null) CrossSectionCriteria = CrossSectionCriteria * sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      base.Dump(indent, logger);
      // Only the local copy of indent grows by three spaces, so these lines sit three spaces
      // inside the base's first line and the caller's string is unchanged.
      indent += "   ";
      logger($"{indent}ZoneType: {ZoneType}");
      logger($"{indent}Mod: {Mod}");
      logger($"{indent}ModLowerTier: {ModLowerTier}");
      logger($"{indent}CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Concentricity check: the material modifier comes from GDTCheckBasicTolWithMatMod, and this
  /// class adds one optional cross-section length.
  /// </summary>
  public class GDTCheckConcentricity : GDTCheckBasicTolWithMatMod
  {
    #region Properties

    public double? CrossSectionCriteria { get; set; } = null;

    #endregion Properties

    public GDTCheckConcentricity() : base()
    {
    }
    public GDTCheckConcentricity(GDTCheckConcentricity source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckConcentricity;

      // A source of any other type clears the criteria to null.
      CrossSectionCriteria = s?.CrossSectionCriteria ?? null;
    }

    public override string ToString()
    {
      return base.ToString()
      + $", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // E.g. 0.2 with sLength 10 becomes 2.0; the angle factor does not touch it.
      if (CrossSectionCriteria != null) CrossSectionCriteria = CrossSectionCriteria * sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      base.Dump(indent, logger);
      indent += "   ";
      logger($"{indent}CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Adds no fields, so copying, scaling and output come wholly from GDTCheckBasicTol; the copy
  /// constructor still goes through Set.
  /// </summary>
  public class GDTCheckCylindricity : GDTCheckBasicTol
  {
    public GDTCheckCylindricity() : base()
    {
    }
    public GDTCheckCylindricity(GDTCheckCylindricity source) : base()
    {
      Set(source);
    }
  }

  /// <summary>
  /// Diameter check whose tolerance lives in the inherited Tol, which Scale resizes through
  /// GDTDimensionTol.Scale.
  /// </summary>
  public class GDTCheckDiameter : GDTCheckDimensionLengthUnits
  {
    public GDTCheckDiameter() : base()
    {
    }
    public GDTCheckDiameter(GDTCheckDiameter source) : base()
    {
      Set(source);
    }
  }

  /// <summary>
  /// Flatness check with optional per-unit-area values (length, width, diameter and step-over
  /// percentages paired with length and width) plus an optional direction.
  /// </summary>
  public class GDTCheckFlatness : GDTCheckBasicTol
  {
    #region Properties

    /// <summary>
    /// None is both the initializer and the value Set falls back to.
    /// </summary>
    public GDTFlatnessPerUnitAreaType PerUnitAreaType { get; set; } = GDTFlatnessPerUnitAreaType.None;

    public double? PerUnitAreaLength { get; set; } = null;
    public double? PerUnitAreaWidth { get; set; } = null;
    public double? PerUnitAreaDiameter { get; set; } = null;
    public double? PerUnitAreaLengthStepOverPercent { get; set; } = null;
    public double? PerUnitAreaWidthStepOverPercent { get; set; } = null;

    /// <summary>
    /// Scale leaves the direction unchanged; ToString and Dump print it with its own ToString.
    /// </summary>
    public NUnitVector Direction { get; set; } = null;

    #endregion Properties

    public GDTCheckFlatness() : base()
    {
    }
    public GDTCheckFlatness(GDTCheckFlatness source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckFlatness;

      // Without a matching source, the type falls back to None and every per-unit value and
      // Direction to null.
      PerUnitAreaType = s?.PerUnitAreaType ?? GDTFlatnessPerUnitAreaType.None;
      PerUnitAreaLength = s?.PerUnitAreaLength ?? null;
      PerUnitAreaWidth = s?.PerUnitAreaWidth ?? null;
      PerUnitAreaDiameter = s?.PerUnitAreaDiameter ?? null;
      PerUnitAreaLengthStepOverPercent = s?.PerUnitAreaLengthStepOverPercent ?? null;
      PerUnitAreaWidthStepOverPercent = s?.PerUnitAreaWidthStepOverPercent ?? null;
      Direction = s?.Direction ?? null;
    }

    public override string ToString()
    {
      string format = DoubleFormatString;
      return base.ToString()
      + $", PerUnitAreaType: {PerUnitAreaType}"
      + ", PerUnitAreaLength: " + (       PerUnitAreaLength?.ToString() ?? "null")
      + ", PerUnitAreaWidth: " +  (        PerUnitAreaWidth?.ToString() ?? "null")
      + ", PerUnitAreaDiameter: " + (       PerUnitAreaDiameter?.ToString() ?? "null")
      + ", PerUnitAreaLengthStepOverPercent: " + (       PerUnitAreaLengthStepOverPercent?.ToString() ?? "null")
      + ", PerUnitAreaWidthStepOverPercent: " + (       PerUnitAreaWidthStepOverPercent?.ToString() ?? "null")
      + ", Direction: " + (Direction?.ToString() ?? "null")
      ;
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // Only the three lengths scale. The two step-over percentages keep their values, e.g. length
      // 25 and 50 percent with sLength 2 give 50 and 50 percent.
      if (PerUnitAreaLength != null) PerUnitAreaLength = PerUnitAreaLength * sLength;
      if (PerUnitAreaWidth != null) PerUnitAreaWidth = PerUnitAreaWidth * sLength;
      if (PerUnitAreaDiameter != null) PerUnitAreaDiameter = PerUnitAreaDiameter * sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      string format = DoubleFormatString;
      base.Dump(indent, logger);
      indent += "   ";
      logger(indent + $"PerUnitAreaType: {PerUnitAreaType}");
      // Per-unit values, percentages included, are written with DoubleFormatString, and null
      // prints as null.
      logger(indent + "PerUnitAreaLength: " + (PerUnitAreaLength?.ToString(format) ?? "null"));
      logger(indent + "PerUnitAreaWidth: " + (PerUnitAreaWidth?.ToString(format) ?? "null"));
      logger(indent + "PerUnitAreaDiameter: " + (PerUnitAreaDiameter?.ToString(format) ?? "null"));
      logger(indent + "PerUnitAreaLengthStepOverPercent: " + (PerUnitAreaLengthStepOverPercent?.ToString(format) ?? "null"));
      logger(indent + "PerUnitAreaWidthStepOverPercent: " + (PerUnitAreaWidthStepOverPercent?.ToString(format) ?? "null"));
      logger(indent + "Direction: " + (Direction?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Line-profile check adding an optional direction, an outer tolerance and a cross-section
  /// criterion to the basic tolerance.
  /// </summary>
  public class GDTCheckLineProfile : GDTCheckBasicTol
  {
    #region Properties

    public NUnitVector Direction { get; set; } = null;

    public double? OuterTolerance { get; set; } = null;

    public double? CrossSectionCriteria { get; set; } = null;

    #endregion Properties

    public GDTCheckLineProfile() : base()
    {
    }
    public GDTCheckLineProfile(GDTCheckLineProfile source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckLineProfile;

      // Direction is taken through MakeCopy on the source's vector. It is null when the source has
      // none or is of another type.
      Direction = s?.Direction?.MakeCopy() ?? null;
      OuterTolerance = s?.OuterTolerance ?? null;
      CrossSectionCriteria = s?.CrossSectionCriteria ?? null;
    }

    public override string ToString()
    {
      string format = DoubleFormatString;

      // Direction prints as three comma-joined components formatted with DoubleFormatString; with
      // no direction the text after "Direction: " is empty rather than "null".
      string dir = "";
      if (Direction != null)
      {
        dir = Direction.x.ToString(format) + "," + Direction.y.ToString(format) + "," + Direction.z.ToString(format);
      }

      return base.ToString()
      + $", Direction: " + dir
      + $", OuterTolerance: " + (OuterTolerance?.ToString() ?? "null")
      + $", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null")
      ;
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // OuterTolerance and CrossSectionCriteria are lengths and scale by sLength, while Direction
      // is left as it is.
      if (OuterTolerance != null) OuterTolerance = OuterTolerance * sLength;
      if (CrossSectionCriteria != null) CrossSectionCriteria = CrossSectionCriteria * sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      string format = DoubleFormatString;
      base.Dump(indent, logger);
      indent += "   ";
      // Same x,y,z formatting as ToString, with an empty value when there is no direction.
      string dir = "";
      if (Direction != null)
      {
        dir = Direction.x.ToString(format) + "," + Direction.y.ToString(format) + "," + Direction.z.ToString(format);
      }
      logger(indent + "Direction: " + dir);
      logger(indent + $"OuterTolerance: " + (OuterTolerance?.ToString() ?? "null"));
      logger(indent + $"CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Parallelism check; direction and projected zone, with their copying, scaling and output, come
  /// from GDTCheckOrientation.
  /// </summary>
  public class GDTCheckParallelism : GDTCheckOrientation
  {
    public GDTCheckParallelism() : base()
    {
    }
    public GDTCheckParallelism(GDTCheckParallelism source) : base()
    {
      Set(source);
    }
  }

  /// <summary>
  /// Perpendicularity check; all data and behaviour come from GDTCheckOrientation.
  /// </summary>
  public class GDTCheckPerpendicularity : GDTCheckOrientation
  {
    public GDTCheckPerpendicularity() : base()
    {
    }
    public GDTCheckPerpendicularity(GDTCheckPerpendicularity source) : base()
    {
      Set(source);
    }
  }

  /// <summary>
  /// Radius check; the inherited Tol holds its limits and is scaled by the length factor.
  /// </summary>
  public class GDTCheckRadius : GDTCheckDimensionLengthUnits
  {
    public GDTCheckRadius() : base()
    {
    }
    public GDTCheckRadius(GDTCheckRadius source) : base()
    {
      Set(source);
    }
  }

  /// <summary>
  /// Straightness check adding a zone type, optional direction, per-unit length with step-over
  /// percent and cross-section criteria to the material modifier.
  /// </summary>
  public class GDTCheckStraightness : GDTCheckBasicTolWithMatMod
  {
    #region Properties

    public GDTStraightnessZoneType ZoneType { get; set; } = GDTStraightnessZoneType.Surface;

    public NUnitVector Direction { get; set; } = null;

    public double? PerUnitLength { get; set; } = null;
    public double? PerUnitLengthStepOverPercent { get; set; } = null;

    public double? CrossSectionCriteria { get; set; } = null;

    #endregion Properties

    public GDTCheckStraightness() : base()
    {
    }
    public GDTCheckStraightness(GDTCheckStraightness source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckStraightness;

      // Same reset pattern as the other checks: Cylindrical zone and null optional values when the
      // source is not a GDTCheckStraightness.
      ZoneType = s?.ZoneType ?? GDTStraightnessZoneType.Cylindrical;
      Direction = s?.Direction ?? null;
      PerUnitLength = s?.PerUnitLength ?? null;
      PerUnitLengthStepOverPercent = s?.PerUnitLengthStepOverPercent ?? null;
      CrossSectionCriteria = s?.CrossSectionCriteria ?? null;
    }

    public override string ToString()
    {
      return base.ToString()
      + $", ZoneType: {ZoneType}"
      + $", Direction: " + (Direction?.ToString() ?? "null")
      + $", PerUnitLength: " +      (PerUnitLength     ?.ToString() ?? "null")
      + $", PerUnitLengthStepOverPercent: " +      (PerUnitLengthStepOverPercent?.ToString() ?? "null")
      + $", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null")
      ;
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // PerUnitLength 5 with sLength 3 becomes 15. The step-over percent and Direction keep their
      // values.
      if (PerUnitLength != null) PerUnitLength = PerUnitLength * sLength;
      if (CrossSectionCriteria != null) CrossSectionCriteria = CrossSectionCriteria * sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      base.Dump(indent, logger);
      indent += "   ";
      logger($"{indent}ZoneType: {ZoneType}");
      logger(indent + "Direction: " + (Direction?.ToString() ?? "null"));
      logger($"{indent}PerUnitLength: " + (PerUnitLength?.ToString() ?? "null"));
      logger($"{indent}PerUnitLengthStepOverPercent: " + (PerUnitLengthStepOverPercent?.ToString() ?? "null"));
      logger($"{indent}CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Same as GDTCheckLineProfile except there is no direction and no cross section criteria
  /// </summary>
  public class GDTCheckSurfaceProfile : GDTCheckBasicTol
  {
    #region Properties

    /// <summary>
    /// Outer tolerance length, the only field added over GDTCheckBasicTol.
    /// </summary>
    public double? OuterTolerance { get; set; } = null;

    #endregion Properties

    public GDTCheckSurfaceProfile() : base()
    {
    }
    public GDTCheckSurfaceProfile(GDTCheckSurfaceProfile source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckSurfaceProfile;

      OuterTolerance = s?.OuterTolerance ?? null;
    }

    public override string ToString()
    {
      string format = DoubleFormatString;

      return base.ToString()
      + $", OuterTolerance: " + (OuterTolerance?.ToString() ?? "null")
      ;
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // Multiplied by sLength, e.g. 0.3 with sLength 2 gives 0.6; null stays null.
      if (OuterTolerance != null) OuterTolerance = OuterTolerance * sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      string format = DoubleFormatString;
      base.Dump(indent, logger);
      indent += "   ";
      logger($"{indent}OuterTolerance: " + (OuterTolerance?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Total runout check with no extra fields; everything comes from GDTCheckBasicTol.
  /// </summary>
  public class GDTCheckTotalRunout : GDTCheckBasicTol
  {
    public GDTCheckTotalRunout() : base()
    {
    }
    public GDTCheckTotalRunout(GDTCheckTotalRunout source) : base()
    {
      Set(source);
    }
  }

  /// <summary>
  /// Single-tier true-position check with a zone type, optional projected zone and cross-section
  /// criteria; the material modifier comes from GDTCheckBasicTolWithMatMod.
  /// </summary>
  public class GDTCheckTruePosition : GDTCheckBasicTolWithMatMod
  {
    #region Properties

    public GDTTruePositionZoneType ZoneType { get; set; } = GDTTruePositionZoneType.Planar;

    public double? ProjectedZone { get; set; } = null;

    public double? CrossSectionCriteria { get; set; } = null;

    #endregion Properties

    public GDTCheckTruePosition() : base()
    {
    }
    public GDTCheckTruePosition(GDTCheckTruePosition source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckTruePosition;

      // As in the composite check, a non-matching source yields Cylindrical here, although new
      // objects start Planar.
      ZoneType = s?.ZoneType ?? GDTTruePositionZoneType.Cylindrical;
      ProjectedZone = s?.ProjectedZone ?? null;
      CrossSectionCriteria = s?.CrossSectionCriteria ?? null;
    }

    public override string ToString()
    {
      return base.ToString()
      + $", ZoneType: {ZoneType}"
      + $", ProjectedZone: " + (        ProjectedZone         ?.ToString() ?? "null")
      + $", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null")
      ;
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // Both optional lengths scale: ProjectedZone 10 and CrossSectionCriteria 0.1 with sLength
      // 0.5 become 5 and 0.05.
      if (ProjectedZone         != null) ProjectedZone          = ProjectedZone         * sLength;      
      if (CrossSectionCriteria != null) CrossSectionCriteria = CrossSectionCriteria * sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      base.Dump(indent, logger);
      indent += "   ";
      logger($"{indent}ZoneType: {ZoneType}");
      logger($"{indent}ProjectedZone: " + (ProjectedZone?.ToString() ?? "null"));
      logger($"{indent}CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Width check; the inherited Tol holds its limits and is scaled by the length factor.
  /// </summary>
  public class GDTCheckWidth : GDTCheckDimensionLengthUnits
  {
    public GDTCheckWidth() : base()
    {
    }
    public GDTCheckWidth(GDTCheckWidth source) : base()
    {
      Set(source);
    }
  }

}
