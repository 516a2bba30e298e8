namespace GARSALIA.Instruments
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Logging;

    /// <summary>
    /// Notes on for Action Paramenters:
    ///
    /// You instantiate one of these class as part of the ActionParameter List that you populate
    /// as a static member of your Action.
    ///
    /// The Name is the key to de-serializing, so be sure to get this right.  It's also passed in
    /// Action Complete events so you can match the value changes to a Parameter in the list.  Note
    /// that you can change values in the ActionCompleteArgs list and they will be applied to the
    /// Action Parameters that you added to your Action as long as the values match (name and id).
    ///
    /// DisplayName is what shows up in the UI - which may want to have hard spaces etc. Usually this
    /// is the same as the Name
    ///
    /// IsReadOnly - use if you want to be able to display the value, but not make it modifiable
    /// in the UI.
    ///
    /// showMe - allows you to NOT show a value to the user.
    /// </summary>
    /// <remarks>
    /// We use one List for all
    /// type of Action Params in our actions.  Then we cast the List
    /// element when we need information from the element.  We like this so
    /// it is easy to serialize/deserialize these elements.
    /// </remarks>

    [Serializable] [System.Diagnostics.DebuggerDisplay("InstrumentActionParameter Name: {name}")] public class InstrumentActionParameter: ISerializable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");

        public string name        = "Not Set";
        public string displayName = "Not Set";

        /// <summary>
        /// -1 marks an id that has not yet been assigned through SetID.
        /// </summary>
        public int id = -1;

        /// <summary>
        /// If set to readonly and then given a value via the step editor,
        /// teh UI will show the value but not allow user to change it.
        /// </summary>
        public bool isReadOnly;

        /// <summary>
        /// If set to false, then the UI will not show this parameter as a choice
        /// </summary>
        public bool showMe = true;

        /// <summary>Defines the types of units for monitored properties.</summary>
        /// <remarks>
        /// This is used to download monitored properties to the OutPutForm and the display
        /// serialization, this is serialized as an integer.
        /// </remarks>
        public enum UnitType
        {
            /// <summary>
            /// The numeric order is what gets serialized, so inserting or reordering members
            /// changes the meaning of stored values.
            /// </summary>
            unitless,
            length,
            length_meter,
            time_sec,
            time_milliSec,
            frequency,
            angle,
            angle_milliRad,
            angle_arcsecond,
            percent,
            TIME_SECOND,
            TIME_MINUTES,
        }

        public InstrumentActionParameter()
        {
            name        = "Not Set";
            displayName = name;
            id          = -1;
            isReadOnly  = false;
            showMe      = true;
        }

        /// <summary>
        /// Leaves id at -1 and showMe true through the field initializers.
        /// </summary>
        public InstrumentActionParameter(string _name)
        {
            this.name        = _name;
            this.displayName = this.name;
        }

        public InstrumentActionParameter(InstrumentActionParameter source)
        {
            this.SetEqualTo(source);
        }

        public virtual void SetEqualTo(InstrumentActionParameter input)
        {
            this.name        = input.name;
            // A null displayName on the source falls back to the copied name.
            this.displayName = input.displayName ?? this.name;
            this.id          = input.id;
            this.isReadOnly  = input.isReadOnly;
            this.showMe      = input.showMe;
        }

        public static bool operator ==(InstrumentActionParameter b1, InstrumentActionParameter b2)
        {
            if(ReferenceEquals(b1, b2))
            {
                return true;
            }
            if(ReferenceEquals(b1, null) || ReferenceEquals(b2, null))
            {
                return false;
            }
            // Checks for identical or null references first, so Equals only ever sees two non-null
            // objects.
            return b1.Equals(b2);
        }

        public static bool operator !=(InstrumentActionParameter b1, InstrumentActionParameter b2) => !(b1 == b2);

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }
            InstrumentActionParameter otherPtr = obj as InstrumentActionParameter;
            if(otherPtr == (InstrumentActionParameter)null)
            {
                return false;
            }
            else
            {
                // note: do NOT check values - just type and name
                return (this.name == otherPtr.name) && (this.id == otherPtr.id) && (this.isReadOnly == otherPtr.isReadOnly) && (this.showMe == otherPtr.showMe);
            }
        }

        public override int GetHashCode()
        {
            // A null name throws here.
            return this.name.GetHashCode() ^ this.id.GetHashCode();
        }

        public void SetID(int _id)
        {
            id = _id;
        }

        public virtual void TraceOut()
        {
            logger.Debug("Name: " + this.name);
            logger.Debug("id: " + this.id.ToString());
            logger.Debug("isReadOnly = " + this.isReadOnly.ToString());
            logger.Debug("showMe = " + this.showMe.ToString());
        }

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected InstrumentActionParameter(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.name       = (string)info.GetValue("name", typeof(string));
                this.id         = (int)info.GetValue("id", typeof(int));
                this.isReadOnly = (bool)info.GetValue("isReadOnly", typeof(bool));
                this.showMe     = (bool)info.GetValue("showMe", typeof(bool));
                // Data written without displayName is still read, with the name used instead.
                try
                {
                    this.displayName = (string)info.GetValue("displayName", typeof(string));
                }
                catch
                {
                    this.displayName = this.name;
                }
            }
            catch
            {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("name", this.name ?? "Not Set");
            info.AddValue("id", id);
            info.AddValue("isReadOnly", this.isReadOnly);
            info.AddValue("showMe", this.showMe);
            // A null displayName is written as is, unlike name, which falls back to "Not Set".
            info.AddValue("displayName", this.displayName);
        }

        /// <summary>
        /// Returns false for a missing key instead of throwing. A present key that cannot be cast
        /// is logged, and value stays at its default.
        /// </summary>
        protected bool CanGetValue<TType>(SerializationInfo info, string key, out TType value)
        {
            value = default;
            var type = typeof(TType);
            System.Runtime.Serialization.SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while(enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;

                if(entry.Name == key) //found key => try to get value
                {
                    try
                    {
                        value = (TType)entry.Value;
                        return true;
                    }
                    catch(Exception ex)
                    {
                        logger.Error("Unable to deserialize for key " + key + " - key found but serialized type " + entry.ObjectType.Name + " is not castable to " + type.Name + ".", ex);
                        return false;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// To attempt to add a Date Time as an Action Param
    /// </summary>
    [Serializable()] [System.Diagnostics.DebuggerDisplay("InstrumentActionParameter Value: {value}")] public class ActionParamDateTime : InstrumentActionParameter, ISerializable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");

        /// <summary>
        /// The Value.
        /// </summary>
        public DateTime value;

        /// <summary>
        /// A default value  - so you can hold the default value after it is changed
        /// for setting back.  Now readonly.
        /// </summary>
        public readonly DateTime defaultValue;

        //##INTERFACE METHODS##
        public ActionParamDateTime(string _name, DateTime _value) : base(_name)
        {
            this.defaultValue = _value;
            this.value        = _value;
        }

        /// <summary>
        /// The default comes from the source's current value, not from its default.
        /// </summary>
        public ActionParamDateTime(ActionParamDateTime source) : base(source)
        {
            this.defaultValue = source.value;
            this.SetEqualTo(source);
        }

        public override void SetEqualTo(InstrumentActionParameter input)
        {
            ActionParamDateTime other = input as ActionParamDateTime;
            if(other == null)
            {
                // Input of another type is ignored entirely, including the base fields.
                return;
            }

            base.SetEqualTo(input);
            this.value = other.value;
        }

        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
            {
                return false;
            }
            ActionParamDateTime otherPtr = obj as ActionParamDateTime;
            if(otherPtr == (ActionParamDateTime)null)
            {
                return false;
            }
            return this.value == otherPtr.value;
        }

        public override int GetHashCode()
        {
            // Uses only the base hash, so equal objects still hash equally even though the value
            // is also compared.
            return base.GetHashCode();
        }

        public bool SetValue(DateTime _value)
        {
            this.value = _value;
            // Always returns true; no value is rejected.
            return true;
        }

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected ActionParamDateTime(SerializationInfo info, StreamingContext context): base(info, context)
        {
            try
            {
                // defaultValue is readonly and is never written here, so it stays at DateTime's
                // default after loading.
                this.value = (DateTime)info.GetValue("value", typeof(DateTime));
            }
            catch
            {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("value", this.value);
        }

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("Value: " + this.value.ToString());
        }
    }

    [Serializable()] public class ActionParamTimeSpan : InstrumentActionParameter, ISerializable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");

        /// <summary>
        /// The Value.
        /// </summary>
        public TimeSpan value;

        /// <summary>
        /// A default value  - so you can hold the default value after it is changed
        /// for setting back.  Now readonly.
        /// </summary>
        public readonly TimeSpan defaultValue;

        //##INTERFACE METHODS##
        public ActionParamTimeSpan(string _name, TimeSpan _value): base(_name)
        {
            this.defaultValue = _value;
            this.value        = _value;
        }

        public ActionParamTimeSpan(ActionParamTimeSpan source): base(source)
        {
            // As with the DateTime parameter, the copy's default becomes the source's current
            // value.
            this.defaultValue = source.value;
            this.SetEqualTo(source);
        }

        public override void SetEqualTo(InstrumentActionParameter input)
        {
            ActionParamTimeSpan other = input as ActionParamTimeSpan;
            if(other == null)
            {
                // Input of another type changes nothing.
                return;
            }

            base.SetEqualTo(input);
            this.value = other.value;
        }

        public override bool Equals(object obj)
        {
            if(!base.Equals(obj))
            {
                return false;
            }
            ActionParamTimeSpan otherPtr = obj as ActionParamTimeSpan;
            if(otherPtr == (ActionParamTimeSpan)null)
            {
                return false;
            }
            return this.value == otherPtr.value;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool SetValue(TimeSpan _value)
        {
            this.value = _value;
            return true;
        }

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected ActionParamTimeSpan(SerializationInfo info, StreamingContext context): base(info, context)
        {
            try
            {
                // defaultValue is never restored, so it is zero after loading.
                this.value = (TimeSpan)info.GetValue("value", typeof(TimeSpan));
            }
            catch
            {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("value", this.value);
        }

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("Value: " + this.value.ToString());
        }
    }
}
