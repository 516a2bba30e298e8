/*
 * Vendor-specific incoming message that adds the program override, manual and operation mode,
 * eight input values and acceleration limits to the common receive fields.
 */
using FennoVan.Backend.Common.Communication;
using LanreFen.FennoVan.Core.Data.Machines;
using LanreFen.FennoVan.Core.Framework;

namespace FennoVan.Backend.Common.Robots.Messages
{
  public interface IFanucTransportReceiveMessage : ITransportReceiveMessage
  {
    int ProgramOverride { get; }
    
    bool IsInManualMode { get; }

    OperationMode OperationMode { get; }

    /// <summary>
    /// The inputs are plain ints, while IRobotState stores inputs as IOStatus, where -1 is
    /// Undefined, 0 is Off and 1 is On.
    /// </summary>
    int Input1 { get; }
    int Input2 { get; }
    int Input3 { get; }
    int Input4 { get; }
    int Input5 { get; }
    int Input6 { get; }
    int Input7 { get; }
    int Input8 { get; }

    int MinAcc { get; }
    int MaxAcc { get; }
  }
}
