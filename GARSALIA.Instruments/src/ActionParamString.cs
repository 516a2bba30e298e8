/*
 * Represents one selectable text option, used as an entry in ActionParamStringList, with its text
 * in value and a selected flag. The text also serves as the option's identity, since the list
 * finds, selects and merges entries by comparing value. Copying goes through a SetEqualTo overload
 * that takes ActionParamString directly.
 */
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    [DebuggerDisplay("InstrumentActionParameter Value: {value}")]
    public class ActionParamString : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        /// <summary>
        /// The constructors overwrite this, but a restore whose stream lacks "value" keeps "Not
        /// Set", because field initializers run there too.
        /// </summary>
        public string value = "Not Set";
        public readonly string defaultValue;
        public bool selected;

        /// <summary>
        /// Uses the base's parameterless constructor, so no name is passed, and the text goes into
        /// value and defaultValue.
        /// </summary>
        public ActionParamString(string _value, bool _selected = false)
        {
            value = _value;
            defaultValue = _value;
            selected = _selected;
        }

        public ActionParamString(ActionParamString source) : base(source)
        {
            this.defaultValue = source.defaultValue;
            this.SetEqualTo(source);
        }

        /// <summary>
        /// This is a new virtual overload, not an override of the base
        /// SetEqualTo(InstrumentActionParameter). The copy constructor binds to it because its
        /// argument is an ActionParamString, while a call through a base-typed reference reaches
        /// the base version instead. There is no type or null check, so input must be non-null.
        /// </summary>
        public virtual void SetEqualTo(ActionParamString  input)
        {
            base.SetEqualTo(input);
            value = input.value;
            selected = input.selected;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;
            var source = obj as ActionParamString;
            if (source == null)
                return false;
            // Both text and selection must match, so the same option selected in one list and not
            // in another compares unequal.
            return (this.value == source.value && this.selected == source.selected);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region ISerializable Member Functions
        /// <summary>
        /// Keys are read in order, so a missing "defaultValue" also leaves selected false.
        /// </summary>
        protected ActionParamString(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                value = (string)info.GetValue("value", typeof(string));
                defaultValue = (string)info.GetValue("defaultValue", typeof(string));
                selected = (bool)info.GetValue("selected", typeof(bool));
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
            info.AddValue("selected", selected);
        }
        #endregion

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("Value: " + value + " Selected: " + selected);
        }
    }
}
