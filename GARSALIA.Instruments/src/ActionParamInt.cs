/*
 * Holds one integer action setting along with the value it was created with, and serves as the
 * base of ActionParamIntWithRange. Its copy constructor calls the virtual SetEqualTo, and Equals
 * and TraceOut are overridden further down, so a derived object's overrides run when reached
 * through these calls. Saved objects use the keys "value" and "defaultValue".
 */
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    [DebuggerDisplay("InstrumentActionParameter Value: {value}")]
    public class ActionParamInt : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        public int value;
        /// <summary>
        /// Readonly, so only a constructor sets it, which is why the copy constructor assigns it
        /// before calling SetEqualTo.
        /// </summary>
        public readonly int defaultValue;

        public ActionParamInt(string _name, int _value) : base(_name)
        {
            value = _value;
            defaultValue = _value;
    }

        /// <summary>
        /// SetEqualTo is virtual, so when this runs as part of a derived copy constructor, the
        /// derived override executes here, before the derived constructor body.
        /// </summary>
        public ActionParamInt(ActionParamInt source) : base(source)
        {
            this.defaultValue = source.defaultValue;
            this.SetEqualTo(source);
        }

        /// <summary>
        /// Returns without change for other parameter types, and defaultValue is left as it is.
        /// </summary>
        public override void SetEqualTo(InstrumentActionParameter input)
        //If the types are the same we always want to reset the below listed data
        {
            ActionParamInt source = input as ActionParamInt;
            if (source == null)
                return;

            base.SetEqualTo(input);
            this.value = source.value;
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var source = obj as ActionParamInt;
            if (source == null)
                return false;

            return this.value == source.value;
        }

        /// <summary>
        /// The hash ignores value, so objects differing only in value collide, and Equals
        /// distinguishes them.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Stores any int and always returns true. ActionParamIntWithRange inherits this method as
        /// it is.
        /// </summary>
        public bool SetValue(int _value)
        {
            value = _value;
            return true;
        }
        #region ISerializable Member Functions
        /// <summary>
        /// A missing "defaultValue" key makes GetValue throw after value is read, leaving
        /// defaultValue at 0.
        /// </summary>
        protected ActionParamInt(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                value = (int)info.GetValue("value", typeof(int));
                defaultValue = (int)info.GetValue("defaultValue", typeof(int));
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
        }
        #endregion

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("Value: " + value);
        }
    }
}
