/*
 * Added or Removed flag; inside this namespace the name hides System.Action.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
    public enum Action
    {
        Added,
        Removed
    }
}
