/*
 * A serializable visual item that adds no members of its own.
 */
using System;

namespace FennoVan.Core.Data.Workspaces
{
  [Serializable]
  public class Workspace : VisualItem
  {
  }
}
