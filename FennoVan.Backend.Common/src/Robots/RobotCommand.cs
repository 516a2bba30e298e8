/*
 * Command codes carried in transport messages. All values are explicit and 13 is skipped, so
 * casting 13 to this enum gives an unnamed value.
 */
namespace FennoVan.Backend.Common.Robots
{
  public enum RobotCommand
  {
    CmdNone = 0,
    CmdStartInitProcess = 1,
    CmdInitCompleted = 2,
    CmdAddPosition = 3,
    CmdMotionComplete = 4,
    CmdStartMotion = 5,
    CmdSyncMsg = 6,
    CmdChangeTool = 7,
    CmdErrorCode = 8,
    CmdUseControllerKinematics = 9,
    CmdReadInput = 10,
    CmdWriteOutput = 11,
    CmdUpdateCalibration = 12,
    CmdProgramOverride = 14,
    CmdRestartRequired = 15,
    CmdReset = 16,
    CmdStop = 17,
    CmdAbort = 18,
    CmdLowLim = 19,
    CmdUpLim = 20,
  }
}
