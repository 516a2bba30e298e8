/*
 * Physical item marked IRelevantForPlanning and ISnapable; it declares no members of its own.
 */
using System;

using FennoVan.Core.Data.Interfaces;

namespace FennoVan.Core.Data.Cell
{
  [Serializable]
  public class CellItem : PhysicalItem,
                          IRelevantForPlanning,
                          ISnapable
  {
  }
}
