/*
 * Holds the same six reflector properties as Reflector, but as a plain object rather than a tool.
 */
using System;

namespace FennoVan.Core.Data.Tools.Tracker;

[Serializable]
public class PredefinedReflector
{
    public bool HasTooling { get; set; }
    public double RadialOffset { get; set; }
    public double Offset { get; set; }
    public double AdmOffset { get; set; }
    public ReflectorType Type { get; set; }
    public ToolingType ToolingType { get; set; }
}
