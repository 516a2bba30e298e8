/*
 * Cell item type with no members beyond CellItem.
 */
using System;

namespace FennoVan.Core.Data.Cell
{
  [Serializable]
  public class BluePrint : CellItem
  {
  }
}
