using ZalviRio;
using ZalviRio.Math;
using System;

namespace ZalviRio.Math
{
  /// <summary>
  /// Contains the .NET wrapper for the static object Matrix3x4
  /// </summary>
  public partial class MMatrix3x4Static : IMMatrix3x4Static
  {
    /// <summary>
    /// Holds no state; the class only fulfils the static interface.
    /// </summary>
    public MMatrix3x4Static()
    {
    }
  }
}
