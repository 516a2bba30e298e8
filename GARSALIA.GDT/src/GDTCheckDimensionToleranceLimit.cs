/*
 * Models dimension tolerances as a small serializable class family. The abstract base supplies
 * type-name output plus empty Set and Scale hooks. The limit subclass stores a low and a high
 * bound, which it copies, scales and prints.
 */
using GARSALIA.Core;
using System;

namespace GARSALIA.GDT
{
  [Serializable]
  public abstract class GDTDimensionTol
  {
    public GDTDimensionTol()
    {
    }
    public GDTDimensionTol(GDTDimensionTol source) : base()
    {
      Set(source);
    }

    /// <summary>
    /// Empty hook, so subclasses can call base.Set and then copy their own values.
    /// </summary>
    public virtual void Set(GDTDimensionTol source)
    {
    }

    public override string ToString()
    {
      return GetType().Name;
    }

    public virtual void Scale(double s)
    {
    }

    public virtual void Dump(string indent, LogMethod logger)
    {
      logger($"{indent}" + GetType().Name);
    }
  }

  [Serializable]
  public class GDTDimensionTolLimit : GDTDimensionTol
  {
    public double Low { get; set; }
    public double High { get; set; }

    public GDTDimensionTolLimit() : base()
    {
    }
    public GDTDimensionTolLimit(GDTDimensionTolLimit source) : base()
    {
      Set(source);
    }

    public override void Set(GDTDimensionTol source)
    {
      base.Set(source);

      var s = source as GDTDimensionTolLimit;

      // A null or non-limit source sets both bounds to 0.0.
      Low = s?.Low ?? 0.0;
      High = s?.High ?? 0.0;
    }

    public override string ToString()
    {
      string format = GDTBase.DoubleFormatString;

      return base.ToString()
      + ", Low: " + Low.ToString(format)
      + ", High: " + High.ToString(format)
      ;
    }

    public override void Scale(double s)
    {
      base.Scale(s);
      // Both bounds take the same factor, e.g. Low -0.05 and High 0.1 with s 10 become -0.5 and
      // 1.0.
      Low *= s;
      High *= s;
    }

    public override void Dump(string indent, LogMethod logger)
    {
      string format = GDTBase.DoubleFormatString;

      base.Dump(indent, logger);
      indent += "   ";
      logger($"{indent}Low: " + Low.ToString(format));
      logger($"{indent}High: " + High.ToString(format));
    }
  }

}
