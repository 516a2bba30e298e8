/*
 * Base for system errors: System category, no key, and Error severity from the Error base.
 */
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.SystemObjects
{
  [Serializable]
  public class SystemError : Error
  {
    public SystemError(Severity severity) : base(null, Category.System) {}
  }
}
