using System;

namespace UI.Scripting.Annotations
{
  /// <summary>
  /// Specify what is considered to be used implicitly when marking
  /// some symbol as usable.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary> Only entity itself is considered used. </summary>
    Default = Itself,
    /// <summary> Entity marked with attribute and all its members considered used. </summary>
    WithMembers = Itself | Members,
    /// <summary> Only entity itself is considered used. </summary>
    Itself = 1,
    /// <summary> Only members are considered used.</summary>
    Members = 2
  }
}
