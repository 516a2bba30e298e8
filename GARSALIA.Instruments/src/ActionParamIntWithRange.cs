/*
 * Extends ActionParamInt with integer bounds min and max. The value, its default and their keys
 * come from the base class. This class adds min and max to copying, equality, serialization and
 * logging, calling the base version first each time.
 */
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    [DebuggerDisplay("InstrumentActionParameter Value: {value}")]
    public class ActionParamIntWithRange : ActionParamInt, ISerializable
    {
        /// <summary>
        /// The new modifier hides the base logger with one fetched under the same name.
        /// </summary>
        static readonly new ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        public int min;
        public int max;

        /// <summary>
        /// Bounds are stored as given, and the defaults of 0 and 0 describe a range holding only 0.
        /// </summary>
        public ActionParamIntWithRange(string _name, int _value, int _min=0, int _max=0) : base(_name, _value)
        {
            min = _min;
            max = _max;
        }

        /// <summary>
        /// The base copy constructor already dispatches to this class's SetEqualTo, so min and max
        /// are copied there, and this call copies them again.
        /// </summary>
        public ActionParamIntWithRange(ActionParamIntWithRange source) : base(source)
        {
            this.SetEqualTo(source);
        }

        public override void SetEqualTo(InstrumentActionParameter input)
        //If the types are the same we always want to reset the below listed data
        {
            ActionParamIntWithRange source = input as ActionParamIntWithRange;
            if (source == null)
                return;

            base.SetEqualTo(input);
            this.min = source.min;
            this.max = source.max;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var source = obj as ActionParamIntWithRange;
            if (source == null)
                return false;

            // The base check has already compared value, and this adds the bounds, so a value of 5
            // with range 0..10 differs from the same value with range 0..20.
            return this.value == source.value && this.min == source.min && this.max == source.max  ;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region ISerializable Member Functions
        /// <summary>
        /// The base restore runs first, so ActionParamInt loads value and defaultValue. A missing
        /// "min" leaves both bounds at 0, while a missing "max" alone keeps min.
        /// </summary>
        protected ActionParamIntWithRange(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                min = (int)info.GetValue("min", typeof(int));
                max = (int)info.GetValue("max", typeof(int));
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
            info.AddValue("min", min);
            info.AddValue("max", max);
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
