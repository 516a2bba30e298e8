/*
 * Bit-flag layers that combine by OR; the composite members cover Cell, Metrology, Programming and
 * Machines.
 */
using System;

namespace FennoVan.Core.Data
{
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
    /// All is 1|2|4|8 = 15, so it excludes Simulation and every later flag.
    /// </summary>
    All = Cell | Metrology | Programming | Machines,

    Simulation = 16,

    Tooling = 32,

    UI = 64,
    Shape = 128,
    Robots = 256,
    Tool = 512,
    Links = 1024,
    Feature = 2048,
    Object = 4096,
    Workspace = 8192,
    Lights = 16384,
    Measurement = 32768,
    Motion = 65536,
    Image = 131072,
    PartHolder = 262144,
    /// <summary>
    /// Layer1 is 2^19, so a new flag needs the next power of two, 1048576.
    /// </summary>
    Layer1 = 524288
  }
}
