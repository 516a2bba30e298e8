/*
 * Base contract for machine drivers: connect and disconnect asynchronously, query the current
 * joint input and whether it came from god-mode, and stop with an optional error. The drag variant
 * adds a god-mode input and a flag for whether it is valid.
 */
using System.Threading;
using System.Threading.Tasks;
using System;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;

namespace FennoVan.Backend.Common.Controller.LowLevel
{
  public interface ILowLevelMachineController
  {
    event EventHandler RequestDisconnect;

    event EventHandler<bool> Connecting;

    Task<Success> ConnectAsync(CancellationToken token);

    Task<Success> DisconnectAsync(CancellationToken token);

    bool TryGetInput(out JointSet input, out bool inGodMode);

    void Stop(Error error = null);
  }

  public interface ILowLevelMachineDragController : ILowLevelMachineController
  {
    bool IsGodModeValid { get; }

    void SetGodModeInput(JointSet godLikeInput);
  }
}
