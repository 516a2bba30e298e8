/*
 * Wraps a single NVector for an action parameter, and ActionParamPerimeter stores its points as
 * instances of this class. Assignment here copies only the reference, so the constructor, SetValue
 * and SetEqualTo leave this parameter sharing the vector it was given. The vector is saved under
 * the key "value".
 */
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    [DebuggerDisplay("InstrumentActionParameter Value: {value}")]
    public class ActionParamNVector : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        public NVector value;

        /// <summary>
        /// The vector is stored by reference, not copied.
        /// </summary>
        public ActionParamNVector(string _name, NVector _value) : base(_name)
        {
            value = _value;
        }

        public ActionParamNVector(ActionParamNVector source) :base (source)
        {
            this.SetEqualTo(source);
        }

        public override void SetEqualTo(InstrumentActionParameter input)
        //If the types are the same we always want to reset the below listed data
        {
            ActionParamNVector source = input as ActionParamNVector;
            if (source == null)
                return;

            base.SetEqualTo(input);
            // Only the reference is copied, so afterwards both parameters point to the same
            // vector, and a change to its coordinates shows in both.
            this.value = source.value;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;
            var source = obj as ActionParamNVector;
            if (source == null)
                return false;
            // Uses the == operator on NVector, which is a reference comparison unless NVector
            // defines that operator.
            return this.value == source.value;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Replaces the reference and always returns true.
        /// </summary>
        public bool SetValue(NVector _value)
        {
            value = _value;
            return true;
        }
        #region ISerializable Member Functions
        /// <summary>
        /// If the "value" key is missing, value stays null.
        /// </summary>
        protected ActionParamNVector(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                value = (NVector)info.GetValue("value", typeof(NVector));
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
        }
        #endregion

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug(value.x + ", " + value.y + ", " + value.z);
        }
    }
}
