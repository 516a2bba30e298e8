using System;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Tools
{
  /// <summary>
  /// A tool a sensor can target, manually or automatically.
  /// </summary>
  [Serializable]
  public class TargetTool : Tool
  {
    public bool IsManualTarget { get; set; } = true;
    public bool IsAutoTarget { get; set; }
  }

  /// <summary>
  /// A probing tip: shaft and ball, placed by TipOffset.
  /// </summary>
  [Serializable]
  public class Tip : PhysicalItem
  {
    public double ShaftDiameter { get; set; } = 3;
    public double ShaftLength { get; set; } = 100;
    public double BallRadius { get; set; } = 3;
    public bool IsTouchTrigger { get; set; }
    public string SerialNumber { get; set; } = "";
    public bool IsVirtual { get; set; }
    public Transform TipOffset { get; set; }
  }
}
