/*
 * Read-only view of an incoming message: its joint values, the command it carries and an error
 * code.
 */
using LanreFen.FennoVan.Core.Math;
using FennoVan.Backend.Common.Robots;

namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportReceiveMessage
  {
    JointSet JointSet { get; }

    RobotCommand CommandNum { get; }

    int ErrorCode { get; }
  }
}
