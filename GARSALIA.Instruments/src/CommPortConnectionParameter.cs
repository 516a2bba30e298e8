namespace GARSALIA.Instruments
{
    using System;
    using System.Runtime.Serialization;
    using Logging;

    // Define the connection required parameters here:
    // ***********************************************************************
    // The ConnectionParameter class (and derived classes) defines required
    // connection inputs to an instrument.  It is serialized when applied to
    // and instrument.
    //
    // #) if an instrument needs an ip address as a connection parameter, you
    // would create an object of this type and override the IsValid method.
    // You would pass in the parameter to the constructor to define what instrument types (if any)
    // use this parameter and #) your control or other UI element would use
    // knowledge that this object that was added to the list is an IP address
    // and would change the binding to a text box that only allows IP addresses
    // to be entered.  Most parameter types would provide a default, but this is not
    // required.

    /// <summary>
    /// A comm port parameter.
    /// </summary>
    [Serializable()]
    public class CommPortConnectionParameter : ConnectionParameter, ISerializable
    {
        /// <summary>
        /// Set to 1 here, but the constructor always overwrites it with the given default.
        /// </summary>
        public int commValue = 1;

        public CommPortConnectionParameter(int defaultCommPort) : base("COM Port")
        {
            commValue = defaultCommPort;
        }

        public CommPortConnectionParameter(CommPortConnectionParameter source) : base(source.label)
        {
            SetEqualTo(source);
        }

        public override bool IsValid()
        {
            // Every port number is accepted, including zero and negatives.
            return true; // for now.
        }

        // you must implement this in a derived class - it is not safe to cast in the base class
        // you should check first to see if the input is valid
        override protected void SetEqual(ConnectionParameter input)
        {
            var other = (CommPortConnectionParameter)input;
            this.commValue = other.commValue;
        }

        /// <summary>
        /// Get the Display String.
        /// </summary>
        /// <returns>The display string.</returns>
        public override string GetDisplayString()
        {
            return this.commValue.ToString();
        }

#region db4o Serialization and De-serialization

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected CommPortConnectionParameter(SerializationInfo info, StreamingContext context): base(info, context)
        {
            try
            {
                // A missing or mistyped entry leaves commValue at 1.
                this.commValue = (int)info.GetValue("commValue", typeof(int));
            }
            catch
            {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        override public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("commValue", commValue);
        }
    #endregion
    }
}
