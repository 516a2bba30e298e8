using System;

namespace UI.Scripting.Annotations
{
  /// <summary>
  /// Specify what is considered to be used implicitly when marking
  /// some symbol as usable.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary> Only entity marked with attribute considered used. </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary> Indicates implicit access to the target (read, write, or method invocation as a delegate).</summary>
    Access = 1,
    /// <summary> Indicates implicit assignment to the target.</summary>
    Assign = 2,
    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary> Indicates implicit instantiation of a type.</summary>
    InstantiatedNoFixedConstructorSignature = 8,
  }
}
