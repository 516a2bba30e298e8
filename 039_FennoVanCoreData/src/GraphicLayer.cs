using System;

namespace FennoVan.Core.Data
{
  /// <summary>
  /// Flags; combined values are unions of the four base layers.
  /// </summary>
  [Serializable]
  [Flags]
  public enum GraphicLayer
  {
    None = 0,

    Cell = 1,

    Metrology = 2,

    Programming = 4,

    Machines = 8,

    CellMachines = Cell | Machines,

    CellMetrology = Cell | Metrology,

    CellMachinesMetrology = Cell | Machines | Metrology,

    ProgrammingMetrology = Programming | Metrology,

    /// <summary>
    /// All is 15, every base bit.
    /// </summary>
    All = Cell | Metrology | Programming | Machines
  }
}
