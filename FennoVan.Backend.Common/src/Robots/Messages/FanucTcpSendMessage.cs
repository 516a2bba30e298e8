/*
 * Mirrors a fixed binary command sent to a Fanuc controller, which is expected to answer with the
 * receive message. Explicit offsets with no padding lay out a 176-byte image ending at offset 172.
 * It holds the command code, two Cartesian targets of six floats, two joint targets of nine
 * floats, then the motion, IO, tool and error fields. Each field is 4 bytes and backs a read-write
 * property, so setting the properties fills these fixed offsets directly. ToString prints a
 * partial dump for logging.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FennoVan.Backend.Common.Robots.Messages
{
    /// <summary>
    /// LBX, or RCX sends this message to the Fanuc controller.  It is expected that the Fanuc controller
    /// will respond with the FanucTcpReceiveMessage
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public class FanucTcpSendMessage : IFanucTransportSendMessage
    {
        #region Private fields

        /// <summary>
        /// Raw command code at offset 0; CommandNum translates it and ToString names it.
        /// </summary>
        [FieldOffset(0)]
        private int _commandNum;
        /// <summary>
        /// First Cartesian target: X, Y, Z, W, P and R at offsets 4 through 24.
        /// </summary>
        [FieldOffset(4)]
        private float _cartTarget1_X;
        [FieldOffset(8)]
        private float _cartTarget1_Y;
        [FieldOffset(12)]
        private float _cartTarget1_Z;
        [FieldOffset(16)]
        private float _cartTarget1_W;
        [FieldOffset(20)]
        private float _cartTarget1_P;
        [FieldOffset(24)]
        private float _cartTarget1_R;
        /// <summary>
        /// Second Cartesian target, repeating the same six-float pattern at offsets 28 through 48.
        /// </summary>
        [FieldOffset(28)]
        private float _cartTarget2_X;
        [FieldOffset(32)]
        private float _cartTarget2_Y;
        [FieldOffset(36)]
        private float _cartTarget2_Z;
        [FieldOffset(40)]
        private float _cartTarget2_W;
        [FieldOffset(44)]
        private float _cartTarget2_P;
        [FieldOffset(48)]
        private float _cartTarget2_R;

        /// <summary>
        /// First joint target: A1 to A9 at offsets 52 through 84, 4 bytes apart.
        /// </summary>
        [FieldOffset(52)]
        private float _jointTarget1_A1;
        [FieldOffset(56)]
        private float _jointTarget1_A2;
        [FieldOffset(60)]
        private float _jointTarget1_A3;
        [FieldOffset(64)]
        private float _jointTarget1_A4;
        [FieldOffset(68)]
        private float _jointTarget1_A5;
        [FieldOffset(72)]
        private float _jointTarget1_A6;
        [FieldOffset(76)]
        private float _jointTarget1_A7;
        [FieldOffset(80)]
        private float _jointTarget1_A8;
        [FieldOffset(84)]
        private float _jointTarget1_A9;

        /// <summary>
        /// Second joint target: A1 to A9 at offsets 88 through 120.
        /// </summary>
        [FieldOffset(88)]
        private float _jointTarget2_A1;
        [FieldOffset(92)]
        private float _jointTarget2_A2;
        [FieldOffset(96)]
        private float _jointTarget2_A3;
        [FieldOffset(100)]
        private float _jointTarget2_A4;
        [FieldOffset(104)]
        private float _jointTarget2_A5;
        [FieldOffset(108)]
        private float _jointTarget2_A6;
        [FieldOffset(112)]
        private float _jointTarget2_A7;
        [FieldOffset(116)]
        private float _jointTarget2_A8;
        [FieldOffset(120)]
        private float _jointTarget2_A9;

        /// <summary>
        /// Motion settings start at offset 124; the motion type is a plain int with no enum mapping
        /// in this class.
        /// </summary>
        [FieldOffset(124)]
        private int _motionType;
        /// <summary>
        /// Velocities and acceleration are floats at 128 through 136; the override and
        /// approximation that follow are ints.
        /// </summary>
        [FieldOffset(128)]
        private float _linearVelocity;
        [FieldOffset(132)]
        private float _jointVelocity;
        [FieldOffset(136)]
        private float _acceleration;
        [FieldOffset(140)]
        private int _programOverride; // this is the program override value
        [FieldOffset(144)]
        private int _approximation;
        /// <summary>
        /// Holds 0 or 1 when written through IsFineMotion; any nonzero raw value reads back as
        /// true.
        /// </summary>
        [FieldOffset(148)]
        private int _isFineMotion; //this is the 'FINE' motion qualifier
        [FieldOffset(152)]
        private int _useControllerKinematics; //this is a true/false parameter used to override the robot controller-specific kinematics used in Joint <=> World space transformations
        /// <summary>
        /// IO index and value sit at offsets 156 and 160; IoValue exposes the value as a boolean.
        /// </summary>
        [FieldOffset(156)]
        private int _ioIndex;
        [FieldOffset(160)]
        private int _ioValue; 
        /// <summary>
        /// Source and destination tool ids, then the error code at 172, which ends the 176-byte
        /// layout.
        /// </summary>
        [FieldOffset(164)]
        private int _srcToolId;
        [FieldOffset(168)]
        private int _destToolId;
        [FieldOffset(172)]
        private int _errorCode;
        #endregion Private fields


        #region Properties

        /// <summary>
        /// Same mapping as the receive message: a raw code with no RobotCommand member reads as
        /// CmdNone, while the setter stores any enum value as its int.
        /// </summary>
        public RobotCommand CommandNum
        {
            get
            {
                return Enum.IsDefined(typeof(RobotCommand), _commandNum) ? (RobotCommand)_commandNum : RobotCommand.CmdNone;
            }
            set { _commandNum = (int)value; }
        }

        /// <summary>
        /// The Cartesian and joint properties are plain pass-throughs with no unit conversion or
        /// range check, so values reach the layout exactly as given.
        /// </summary>
        public float CartTarget1_X
        {
            get { return _cartTarget1_X; }
            set { _cartTarget1_X = value; }
        }

        public float CartTarget1_Y
        {
            get { return _cartTarget1_Y; }
            set { _cartTarget1_Y = value; }
        }
        public float CartTarget1_Z
        {
            get { return _cartTarget1_Z; }
            set { _cartTarget1_Z = value; }
        }
        public float CartTarget1_W
        {
            get { return _cartTarget1_W; }
            set { _cartTarget1_W = value; }
        }
        public float CartTarget1_P
        {
            get { return _cartTarget1_P; }
            set { _cartTarget1_P = value; }
        }
        public float CartTarget1_R
        {
            get { return _cartTarget1_R; }
            set { _cartTarget1_R = value; }
        }
        public float CartTarget2_X
        {
            get { return _cartTarget2_X; }
            set { _cartTarget2_X = value; }
        }
        public float CartTarget2_Y
        {
            get { return _cartTarget2_Y; }
            set { _cartTarget2_Y = value; }
        }
        public float CartTarget2_Z
        {
            get { return _cartTarget2_Z; }
            set { _cartTarget2_Z = value; }
        }
        public float CartTarget2_W
        {
            get { return _cartTarget2_W; }
            set { _cartTarget2_W = value; }
        }
        public float CartTarget2_P
        {
            get { return _cartTarget2_P; }
            set { _cartTarget2_P = value; }
        }
        public float CartTarget2_R
        {
            get { return _cartTarget2_R; }
            set { _cartTarget2_R = value; }
        }

        public float JointTarget1_A1
        {
            get { return _jointTarget1_A1; }
            set { _jointTarget1_A1 = value; }
        }

        public float JointTarget1_A2
        {
            get { return _jointTarget1_A2; }
            set { _jointTarget1_A2 = value; }
        }
        public float JointTarget1_A3
        {
            get { return _jointTarget1_A3; }
            set { _jointTarget1_A3 = value; }
        }
        public float JointTarget1_A4
        {
            get { return _jointTarget1_A4; }
            set { _jointTarget1_A4 = value; }
        }
        public float JointTarget1_A5
        {
            get { return _jointTarget1_A5; }
            set { _jointTarget1_A5 = value; }
        }
        public float JointTarget1_A6
        {
            get { return _jointTarget1_A6; }
            set { _jointTarget1_A6 = value; }
        }
        public float JointTarget1_A7
        {
            get { return _jointTarget1_A7; }
            set { _jointTarget1_A7 = value; }
        }
        public float JointTarget1_A8
        {
            get { return _jointTarget1_A8; }
            set { _jointTarget1_A8 = value; }
        }
        public float JointTarget1_A9
        {
            get { return _jointTarget1_A9; }
            set { _jointTarget1_A9 = value; }
        }
        public float JointTarget2_A1
        {
            get { return _jointTarget2_A1; }
            set { _jointTarget2_A1 = value; }
        }
        public float JointTarget2_A2
        {
            get { return _jointTarget2_A2; }
            set { _jointTarget2_A2 = value; }
        }
        public float JointTarget2_A3
        {
            get { return _jointTarget2_A3; }
            set { _jointTarget2_A3 = value; }
        }
        public float JointTarget2_A4
        {
            get { return _jointTarget2_A4; }
            set { _jointTarget2_A4 = value; }
        }
        public float JointTarget2_A5
        {
            get { return _jointTarget2_A5; }
            set { _jointTarget2_A5 = value; }
        }
        public float JointTarget2_A6
        {
            get { return _jointTarget2_A6; }
            set { _jointTarget2_A6 = value; }
        }
        public float JointTarget2_A7
        {
            get { return _jointTarget2_A7; }
            set { _jointTarget2_A7 = value; }
        }
        public float JointTarget2_A8
        {
            get { return _jointTarget2_A8; }
            set { _jointTarget2_A8 = value; }
        }
        public float JointTarget2_A9
        {
            get { return _jointTarget2_A9; }
            set { _jointTarget2_A9 = value; }
        }


        /// <summary>
        /// Setting true writes 1 and false writes 0; reading treats any nonzero raw value, such as
        /// 2, as true.
        /// </summary>
        public bool IsFineMotion { get => _isFineMotion != 0; set => _isFineMotion = value ? 1 : 0; }

        /// <summary>
        /// Raw motion type code, passed through unchanged in both directions.
        /// </summary>
        public int MotionType { 
            get { return _motionType; } 
            set { _motionType = value; } 
        }
        public float JointVelocity { get => _jointVelocity; set => _jointVelocity = value; }
        public float LinearVelocity { get => _linearVelocity; set => _linearVelocity = value; }
        /// <summary>
        /// These setters store values directly and do not clamp velocity, acceleration, override or
        /// approximation.
        /// </summary>
        public float Accelleration { get => _acceleration; set => _acceleration = value; }
        public int ProgramOverride { get => _programOverride; set => _programOverride = value; }
        public int Approximation { get => _approximation; set => _approximation = value; }

        /// <summary>
        /// Exposed as a raw int even though it carries a true or false meaning, so callers supply
        /// the integer encoding themselves.
        /// </summary>
        public int UseControllerKinematics { 
            get { return _useControllerKinematics; } 
            set { _useControllerKinematics = value; } }

        public int IoIndex { get => _ioIndex; set => _ioIndex = value; }
        /// <summary>
        /// Boolean view of the IO value: true stores 1, false stores 0, and any nonzero raw value
        /// reads as true.
        /// </summary>
        public bool IoValue { get => _ioValue != 0; set => _ioValue = value ? 1 : 0; }
        public int SrcToolId { get => _srcToolId; set => _srcToolId = value; }
        public int DestToolId { get => _destToolId; set => _destToolId = value; }

        public int ErrorCode { get => _errorCode; set => _errorCode = value; }

        #endregion

        /// <summary>
        /// Builds a multi-line log dump of the command, the first joint target and the motion, IO,
        /// tool, error and kinematics fields; it leaves out both Cartesian targets and the second
        /// joint target.
        /// </summary>
        public override string ToString()
        {
            string msgName;
            try
            {
                // Enum.GetName returns null for a code with no enum member, and the ?? below then
                // prints the number; if GetName throws, the catch falls back to the number too.
                msgName = Enum.GetName(typeof(RobotCommand), _commandNum);
            }
            catch (Exception)
            {
                msgName = _commandNum.ToString();
            }

            var storeMessage = new StringBuilder();
            // For an undefined code such as 999 this line shows CommandNum=999, whereas the
            // CommandNum property would report CmdNone.
            storeMessage.AppendLine("FanucTcpSendMessage - CommandNum=" + (msgName ?? _commandNum.ToString()) + ", ");
            storeMessage.AppendLine($" JointTarget1_A1  = {_jointTarget1_A1}");
            storeMessage.AppendLine($" JointTarget1_A2  = {_jointTarget1_A2}");
            storeMessage.AppendLine($" JointTarget1_A3  = {_jointTarget1_A3}");
            storeMessage.AppendLine($" JointTarget1_A4  = {_jointTarget1_A4}");
            storeMessage.AppendLine($" JointTarget1_A5  = {_jointTarget1_A5}");
            storeMessage.AppendLine($" JointTarget1_A6  = {_jointTarget1_A6}");
            storeMessage.AppendLine($" JointTarget1_A7  = {_jointTarget1_A7}");
            storeMessage.AppendLine($" JointTarget1_A8  = {_jointTarget1_A8}");
            storeMessage.AppendLine($" JointTarget1_A9  = {_jointTarget1_A9}");
            storeMessage.AppendLine($" _motionType      = {_motionType}");
            storeMessage.AppendLine($" _linearVelocity  = {_linearVelocity}");
            storeMessage.AppendLine($" _jointVelocity   = {_jointVelocity}");
            storeMessage.AppendLine($" _acceleration    = {_acceleration}");
            storeMessage.AppendLine($" _programOverride = {_programOverride}");
            storeMessage.AppendLine($" _approximation   = {_approximation}");
            storeMessage.AppendLine($" _isFineMotion    = {_isFineMotion}");
            storeMessage.AppendLine($" _ioIndex         = {_ioIndex}");
            storeMessage.AppendLine($" _ioValue         = {_ioValue}");
            storeMessage.AppendLine($" _srcToolId       = {_srcToolId}");
            storeMessage.AppendLine($" _destToolId      = {_destToolId}");
            storeMessage.AppendLine($" _errorCode       = {_errorCode}");
            storeMessage.AppendLine($" _useControllerKinematics = {_useControllerKinematics}");
            return storeMessage.ToString();
        }
    }
}
