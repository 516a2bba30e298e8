/*
 * Flat, settable set of outgoing command fields: the command, two Cartesian and two joint targets,
 * motion parameters, one I/O write and source and destination tool ids.
 */
using FennoVan.Backend.Common.Robots;

namespace FennoVan.Backend.Common.Communication
{
  public interface ITransportSendMessage
  {
    RobotCommand CommandNum { get; set; }

    /// <summary>
    /// First of two Cartesian targets, each made of six float components X, Y, Z, W, P, R.
    /// </summary>
    float CartTarget1_X { get; set; }
    float CartTarget1_Y { get; set; }
    float CartTarget1_Z { get; set; }
    float CartTarget1_W { get; set; }
    float CartTarget1_P { get; set; }
    float CartTarget1_R { get; set; }

    float CartTarget2_X { get; set; }
    float CartTarget2_Y { get; set; }
    float CartTarget2_Z { get; set; }
    float CartTarget2_W { get; set; }
    float CartTarget2_P { get; set; }
    float CartTarget2_R { get; set; }

    /// <summary>
    /// Each joint target holds nine axis values, A1 to A9.
    /// </summary>
    float JointTarget1_A1 { get; set; }
    float JointTarget1_A2 { get; set; }
    float JointTarget1_A3 { get; set; }
    float JointTarget1_A4 { get; set; }
    float JointTarget1_A5 { get; set; }
    float JointTarget1_A6 { get; set; }
    float JointTarget1_A7 { get; set; }
    float JointTarget1_A8 { get; set; }
    float JointTarget1_A9 { get; set; }

    float JointTarget2_A1 { get; set; }
    float JointTarget2_A2 { get; set; }
    float JointTarget2_A3 { get; set; }
    float JointTarget2_A4 { get; set; }
    float JointTarget2_A5 { get; set; }
    float JointTarget2_A6 { get; set; }
    float JointTarget2_A7 { get; set; }
    float JointTarget2_A8 { get; set; }
    float JointTarget2_A9 { get; set; }

    bool IsFineMotion { get; set; }

    /// <summary>
    /// This is a plain int rather than the MotionType enum, so assigning an enum value needs an
    /// explicit cast.
    /// </summary>
    int MotionType { get; set; }

    float JointVelocity { get; set; }
    float LinearVelocity { get; set; }
    float Accelleration { get; set; }

    /// <summary>
    /// An int here, while IRobotState.ProgramOverride is a double and SetProgramOverride documents
    /// values between 0.0 and 1.0.
    /// </summary>
    int ProgramOverride { get; set; }

    int Approximation { get; set; }

    /// <summary>
    /// IoIndex and IoValue form one index and value pair, the same shape as the WriteOutput(index,
    /// value) arguments.
    /// </summary>
    int IoIndex { get; set; }
    bool IoValue { get; set; }

    int SrcToolId { get; set; }
    int DestToolId { get; set; }
  }
}
