/*
 * Holds a floating-point action setting with lower and upper bounds, a unit type and a flag for
 * whether it may be converted to job units. SetValue is the bounded way to change value, though
 * the public fields can still be written directly. SetEqualTo copies everything except the
 * readonly default, which the copy constructor takes itself. The restore constructor reads the
 * same keys GetObjectData writes and tolerates streams that lack the default or the conversion
 * flag.
 */
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    [DebuggerDisplay("InstrumentActionParameter Value: {value}, UnitType: {_unitType}")]
    public class ActionParamDoubleWithRange : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        public double value;
        public readonly double defaultValue;
        public double min;
        public double max;

        private UnitType _unitType;
        public InstrumentActionParameter.UnitType unitType { get { return _unitType; } }

        /// <summary>
        /// The backing field starts true from its initializer, and only SetEqualTo and the restore
        /// constructor change it.
        /// </summary>
        public bool canConvertToJobUnits { get { return _canConvertToJobUnits; } }

        private bool _canConvertToJobUnits = true;

        /// <summary>
        /// With the default bounds of 0 and 0, SetValue accepts only 0 until min and max are
        /// widened. unitType defaults to length.
        /// </summary>
        public ActionParamDoubleWithRange(string _name, double _value, double _min=0, double _max=0, InstrumentActionParameter.UnitType unitType = InstrumentActionParameter.UnitType.length) : base(_name)
        {
            value = _value;
            defaultValue = _value;
            min = _min;
            max = _max;
            _unitType = unitType;
        }

        public ActionParamDoubleWithRange(ActionParamDoubleWithRange source) : base(source)
        {
            this.defaultValue = source.defaultValue;
            this.SetEqualTo(source);
        }

        public override void SetEqualTo(InstrumentActionParameter input)
        //If the types are the same we always want to reset the below listed data
        {
            ActionParamDoubleWithRange source = input as ActionParamDoubleWithRange;
            if (source == null)
                return;

            base.SetEqualTo(input);
            this.value = source.value;
            this.min = source.min;
            this.max = source.max;
            _unitType = source.unitType;
            _canConvertToJobUnits = source.canConvertToJobUnits;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var source = obj as ActionParamDoubleWithRange;
            if (source == null)
                return false;

            // Compares value, bounds and unit type but not the conversion flag or the default, so
            // two objects that differ only in those are equal.
            return this.value == source.value && this.min == source.min && this.max == source.max && this._unitType == source._unitType;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Rejects values outside the inclusive range and leaves value unchanged in that case. For
        /// example, with min 0 and max 10, SetValue(10) stores 10 and returns true, while
        /// SetValue(10.5) returns false.
        /// </summary>
        public bool SetValue(double _value)
        {
            if (_value < min)
                return false;
            if (_value > max)
                return false;
            value = _value;
            return true;
        }
        #region ISerializable Member Functions
        protected ActionParamDoubleWithRange(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                // Fields are read in order. If "min", "max" or "_unitType" is missing, GetValue
                // throws and the later fields keep their initial values, so _canConvertToJobUnits
                // stays true from its initializer.
                value       = (double)info.GetValue("value", typeof(double));
                // Older files may lack the default; it then stays 0 and the range still loads.
                CanGetValue(info, "defaultValue", out defaultValue);
                min         = (double)info.GetValue("min", typeof(double));
                max         = (double)info.GetValue("max", typeof(double));
                _unitType   = (UnitType)info.GetValue("_unitType", typeof(UnitType));
                // The flag is read through CanGetValue so a stream without it still loads, and
                // when CanGetValue reports false the flag is put back to true.
                if (!CanGetValue(info, "_canConvertToJobUnits", out _canConvertToJobUnits))
                {
                    _canConvertToJobUnits = true; // defaul to true.
                }
            }
            catch {
                // File is an older version, just use defaults
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                           System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("value", value);
            info.AddValue("defaultValue", defaultValue);
            info.AddValue("min", min);
            info.AddValue("max", max);
            info.AddValue("_unitType", _unitType);
            info.AddValue("_canConvertToJobUnits", _canConvertToJobUnits);
        }
        #endregion

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("Value: " + value);
            logger.Debug("Min: " + min);
            logger.Debug("Max: " + max);
        }
    }
}
