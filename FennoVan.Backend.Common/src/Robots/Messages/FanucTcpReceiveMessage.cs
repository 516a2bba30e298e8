/*
 * Mirrors a fixed binary reply from a Fanuc controller. The explicit field offsets, packed with no
 * padding, define a 112-byte image of 4-byte ints and floats, with the last field at offset 108.
 * The private and internal fields hold raw wire values. Read-only properties turn them into typed
 * forms such as a JointSet, enums with fallback values and a boolean manual-mode flag. ToString
 * renders both raw and translated values for logging.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using LanreFen.FennoVan.Core.Data.Machines;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Common.Robots.Messages
{
    /// <summary>
    /// The Fanuc controller sends this message to LBX or RCX
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public class FanucTcpReceiveMessage : IFanucTransportReceiveMessage
    {
        #region Private fields
        /// <summary>
        /// Raw command code, kept as an int so any value can be stored and then filtered by
        /// CommandNum.
        /// </summary>
        [FieldOffset(0)]
        private int _commandNum;
        /// <summary>
        /// Nine joint values A1 to A9 at offsets 4 through 36, 4 bytes apart; JointSet reads them
        /// in this order.
        /// </summary>
        [FieldOffset(4)]
        internal float _jointTarget_A1;
        [FieldOffset(8)]
        internal float _jointTarget_A2;
        [FieldOffset(12)]
        internal float _jointTarget_A3;
        [FieldOffset(16)]
        internal float _jointTarget_A4;
        [FieldOffset(20)]
        internal float _jointTarget_A5;
        [FieldOffset(24)]
        internal float _jointTarget_A6;
        [FieldOffset(28)]
        internal float _jointTarget_A7;
        [FieldOffset(32)]
        internal float _jointTarget_A8;
        [FieldOffset(36)]
        internal float _jointTarget_A9;
        /// <summary>
        /// No property in this class exposes the IO index or value; within this class only ToString
        /// reads them.
        /// </summary>
        [FieldOffset(40)]
        internal int _ioIndex;
        [FieldOffset(44)]
        internal int _ioValue;
        [FieldOffset(48)]
        internal int _progOverride;
        /// <summary>
        /// Stored as an int flag, which IsInManualMode turns into a boolean.
        /// </summary>
        [FieldOffset(52)]
        internal int _isInManualMode;
        [FieldOffset(56)]
        internal int _operationMode;

        /// <summary>
        /// Eight input words at offsets 60 through 88, exposed one-to-one by Input1 to Input8.
        /// </summary>
        [FieldOffset(60)]
        internal int _input1;
        [FieldOffset(64)]
        internal int _input2;
        [FieldOffset(68)]
        internal int _input3;
        [FieldOffset(72)]
        internal int _input4;
        [FieldOffset(76)]
        internal int _input5;
        [FieldOffset(80)]
        internal int _input6;
        [FieldOffset(84)]
        internal int _input7;
        [FieldOffset(88)]
        internal int _input8;

        /// <summary>
        /// Limits block of two ints and two floats, then the error code at offset 108, which ends
        /// the 112-byte layout.
        /// </summary>
        [FieldOffset(92)]
        internal int _minAcc;
        [FieldOffset(96)]
        internal int _maxAcc;
        [FieldOffset(100)]
        internal float _maxLinVel;
        [FieldOffset(104)]
        internal float _maxJntVel;
        [FieldOffset(108)]
        internal int _errorCode;


        #endregion

        #region Properties

        /// <summary>
        /// Builds a new array and JointSet on every read and widens each float to double, so
        /// repeated reads give separate objects.
        /// </summary>
        public JointSet JointSet
            => new JointSet(new double[] { _jointTarget_A1, _jointTarget_A2, _jointTarget_A3, _jointTarget_A4, _jointTarget_A5, _jointTarget_A6, _jointTarget_A7, _jointTarget_A8, _jointTarget_A9 });

        public RobotCommand CommandNum
        {
            get
            {
                //Instead of throwing an exception for unrecognized values, just transform the value to CmdNone.
                //This is quite common in the C7G case, because it always sends the same command number with which the server command has initialized it.
                return Enum.IsDefined(typeof(RobotCommand), _commandNum) ? (RobotCommand)_commandNum : RobotCommand.CmdNone;
            }
            // Stores the raw code even when the getter would later report it as CmdNone.
            set { _commandNum = (int)value; }
        }

        public int ProgramOverride => _progOverride;

        /// <summary>
        /// Only a raw value of exactly 1 counts as manual mode; 0, 2 or -1 all read as false.
        /// </summary>
        public bool IsInManualMode => _isInManualMode == 1;

        /// <summary>
        /// A raw value with no OperationMode member, for example 99, reads as OperationMode.Unknown
        /// instead of an undefined enum value.
        /// </summary>
        public OperationMode OperationMode => Enum.IsDefined(typeof(OperationMode), _operationMode) ? (OperationMode)_operationMode : OperationMode.Unknown;

        public int Input1 => _input1;
        public int Input2 => _input2;
        public int Input3 => _input3;
        public int Input4 => _input4;
        public int Input5 => _input5;
        public int Input6 => _input6;
        public int Input7 => _input7;
        public int Input8 => _input8;

        public int MinAcc => _minAcc;
        public int MaxAcc => _maxAcc;
        public float MaxLinVel => _maxLinVel;
        public float MaxJntVel => _maxJntVel;

        /// <summary>
        /// Apart from CommandNum, this is the only writable property; it sets the error field in
        /// place.
        /// </summary>
        public int ErrorCode { get => _errorCode; set => _errorCode = value; }
        #endregion

        /// <summary>
        /// Prints CommandNum next to the raw _commandNum, so an undefined code such as 999 appears
        /// as CmdNone (999).
        /// </summary>
        public override string ToString()
        {
            var bldr = new StringBuilder();
            bldr.AppendLine("FanucTcpReceiveMessage: ");
            bldr.AppendFormat($"_commandNum:  {CommandNum} ({_commandNum}), ");
            bldr.AppendFormat($"_jointTarget_A1: {_jointTarget_A1}, ");
            bldr.AppendFormat($"_jointTarget_A2: {_jointTarget_A2}, ");
            bldr.AppendFormat($"_jointTarget_A3: {_jointTarget_A3}, ");
            bldr.AppendFormat($"_jointTarget_A4: {_jointTarget_A4}, ");
            bldr.AppendFormat($"_jointTarget_A5: {_jointTarget_A5}, ");
            bldr.AppendFormat($"_jointTarget_A6: {_jointTarget_A6}, ");
            bldr.AppendFormat($"_jointTarget_A7: {_jointTarget_A7}, ");
            bldr.AppendFormat($"_jointTarget_A8: {_jointTarget_A8}, ");
            bldr.AppendFormat($"_jointTarget_A9: {_jointTarget_A9}, ");
            bldr.AppendFormat($"_ioIndex: {_ioIndex}, ");
            bldr.AppendFormat($"_ioValue: {_ioValue}, ");
            bldr.AppendFormat($"ProgramOverride: {ProgramOverride}, ");
            bldr.AppendFormat($"IsInManualMode: {IsInManualMode}, ");
            bldr.AppendFormat($"OperationMode: {OperationMode}");
            bldr.AppendLine();
            bldr.AppendFormat($"Inputs: [1]={Input1},[2]={Input2},[3]={Input3},[4]={Input4},[5]={Input5},[6]={Input6},[7]={Input7},[8]={Input8}");
            bldr.AppendLine();
            bldr.AppendFormat($"MinAcc   : {_minAcc}, ");
            bldr.AppendFormat($"MaxAcc   : {_maxAcc}, ");
            bldr.AppendFormat($"MaxLinVel: {_maxLinVel}, ");
            bldr.AppendFormat($"MaxJntVel: {_maxJntVel}, ");
            bldr.AppendFormat($"ErrorCode: {ErrorCode}");
            bldr.AppendLine();
            return bldr.ToString();
        }
    }
}
