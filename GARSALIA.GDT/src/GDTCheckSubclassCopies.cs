/*
 * Holds the intermediate check classes the concrete checks derive from: a plain basic tolerance,
 * one adding a material modifier, one adding orientation data, and one holding a dimension
 * tolerance object. Each override of Set, ToString, Scale and Dump calls the base first and then
 * handles its own fields. Scale passes the length factor down to any nested tolerance.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.GDT
{
  /// <summary>
  /// Adds no fields; several checks derive from it, and its copy constructor relies on GDTCheck's
  /// Set.
  /// </summary>
  public class GDTCheckBasicTol : GDTCheck
  {
    public GDTCheckBasicTol() : base()
    {
    }
    public GDTCheckBasicTol(GDTCheckBasicTol source) : base()
    {
      Set(source);
    }
  }

  public class GDTCheckBasicTolWithMatMod : GDTCheckBasicTol
  {
    #region Properties

    public GDTMatMod Mod { get; set; } = GDTMatMod.None;

    #endregion Properties

    public GDTCheckBasicTolWithMatMod() : base()
    {
    }
    public GDTCheckBasicTolWithMatMod(GDTCheckBasicTolWithMatMod source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      // A null source, or one without a modifier, resets Mod to None.
      var s = source as GDTCheckBasicTolWithMatMod;

      Mod = s?.Mod ?? GDTMatMod.None;
    }

    public override string ToString()
    {
      return base.ToString()
      + $", Mod: {Mod}"
      ;
    }

    /// <summary>
    /// Mod is an enum, not a length, so this override only forwards to the base.
    /// </summary>
    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);
    }

    public override void Dump(string indent, LogMethod logger)
    {
      base.Dump(indent, logger);
      indent += "   ";
      logger($"{indent}Mod: {Mod}");
    }
  }

  public class GDTCheckOrientation : GDTCheckBasicTol
  {
    #region Properties

    public NUnitVector Direction { get; set; } = null;

    /// <summary>
    /// Projected Tol Zone along a direction
    /// If not specified, then no projected tol zone is used
    /// </summary>
    public double? ProjectedZone { get; set; } = null;

    #endregion Properties

    public GDTCheckOrientation() : base()
    {
    }
    public GDTCheckOrientation(GDTCheckOrientation source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckOrientation;

      // Direction is taken through MakeCopy. A null source, another type or a missing direction
      // gives null.
      Direction = s?.Direction?.MakeCopy() ?? null;
      ProjectedZone = s?.ProjectedZone ?? null;
    }

    public override string ToString()
    {
      return base.ToString()
      + $", Direction: " + (Direction?.ToString() ?? "null")
      + $", ProjectedZone: " + (ProjectedZone?.ToString() ?? "null")
      ;
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // Lifted multiplication on the nullable value, e.g. 4 with sLength 2.5 becomes 10.
      if (ProjectedZone != null) ProjectedZone *= sLength;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      base.Dump(indent, logger);
      indent += "   ";
      logger($"{indent}Direction: " + (Direction?.ToString() ?? "null"));
      logger($"{indent}ProjectedZone: " + (ProjectedZone?.ToString() ?? "null"));
    }
  }

  /// <summary>
  /// Datum Dim tolerance check
  /// </summary>
  public class GDTCheckDimensionLengthUnits : GDTCheck
  {
    #region Properties

    /// <summary>
    /// Tolerance per unit length units
    /// </summary>
    public GDTDimensionTol Tol { get; set; } = null;

    #endregion Properties

    public GDTCheckDimensionLengthUnits() : base()
    {
    }
    public GDTCheckDimensionLengthUnits(GDTCheckDimensionLengthUnits source) : base()
    {
      Set(source);
    }

    public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
    {
      base.Set(source, reuseMgr);

      var s = source as GDTCheckDimensionLengthUnits;

      // Tol comes from MakeCopy<GDTDimensionTol>() on the source's tolerance, or is null when
      // there is none.
      Tol = s?.Tol?.MakeCopy<GDTDimensionTol>() ?? null;
    }

    public override string ToString()
    {
      return base.ToString()
      + ", Tol: " + (Tol?.ToString() ?? "null")
      ;
    }

    public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
    {
      base.Scale(sLength, sAngle, reuseMgr);

      // Only the length factor reaches the tolerance: a GDTDimensionTolLimit with Low -0.1 and
      // High 0.1 and sLength 2 ends at -0.2 and 0.2.
      if (Tol != null) Tol.Scale(sLength);
    }

    public override void Dump(string indent, LogMethod logger)
    {
      base.Dump(indent, logger);

      indent += "   ";

      // A missing tolerance prints one line. Otherwise the tolerance dumps its type name at this
      // indent and, for a limit, its bounds three spaces deeper.
      if (Tol == null)
      {
        logger($"{indent}Tol = Null");
      }
      else
      {
        Tol.Dump(indent, logger);
      }
    }
  }

}
