/*
 * Holds one boolean setting for an instrument action, together with the value it was created with.
 * Each constructor fills both fields. The copy constructor takes defaultValue itself and lets
 * SetEqualTo copy the rest, and Equals adds a value comparison to the base check. GetObjectData
 * and the protected constructor work as a pair keyed by "value" and "defaultValue", so the two
 * must keep the same key names for saved objects to load.
 */
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    [DebuggerDisplay("InstrumentActionParameter Value: {value}")]
    public class ActionParamBool : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        public bool value;
        /// <summary>
        /// Only a constructor can assign this, which is why the copy constructor sets it directly
        /// instead of relying on SetEqualTo.
        /// </summary>
        public readonly bool defaultValue;

        public ActionParamBool(string _name, bool _value) : base(_name)
        {
            value = _value;
            defaultValue = _value;
        }

        public ActionParamBool(ActionParamBool source) : base(source)
        {
            this.defaultValue = source.defaultValue;
            this.SetEqualTo(source);
        }

        /// <summary>
        /// Ignores input of any other parameter type, so copying from a different kind leaves this
        /// object, base state included, unchanged. defaultValue is never touched here.
        /// </summary>
        public override void SetEqualTo(InstrumentActionParameter input)
        //If the types are the same we always want to reset the below listed data
        {
            ActionParamBool source = input as ActionParamBool;
            if (source == null)
                return;

            base.SetEqualTo(input);
            this.value = source.value;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var source = obj as ActionParamBool;
            if (source == null)
                return false;

            return this.value == source.value;
        }

        /// <summary>
        /// Hashes only the base state, so objects that differ only in value share a hash, and
        /// Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Accepts every value and always returns true.
        /// </summary>
        public bool SetValue(bool _value)
        {
            value = _value;
            return true;
        }
        #region ISerializable Member Functions
        /// <summary>
        /// If a key is missing, GetValue throws and the catch keeps whatever was read before it;
        /// for example, a stream with "value" but no "defaultValue" restores value and leaves
        /// defaultValue false.
        /// </summary>
        protected ActionParamBool(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                value = (bool)info.GetValue("value", typeof(bool));
                defaultValue = (bool)info.GetValue("defaultValue", typeof(bool));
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
