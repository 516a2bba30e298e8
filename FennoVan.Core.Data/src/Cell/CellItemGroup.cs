/*
 * Cell item that groups child items in a list, which is empty at construction.
 */
using System.Collections.Generic;

using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Cell
{
  [System.Serializable]
  public class CellItemGroup : CellItem
  {
    public List<Item> Children { get; set; } = new List<Item>();
  }
}
