namespace GARSALIA.Instruments
{
    using System;
    using System.Runtime.Serialization;
    using Logging;

    // ***********************************************************************
    // The ConnectionParameter class (and derived classes) are serialized when applied to
    // an instrument.
    //
    // #) if an instrument needs an ip address as a connection parameter, you
    // would create an object of type IPAddressConnectionParameter to add to the list will have
    // a UI presentation, so an IPAddress,
    // will have a place to type in the address
    // required.

    [Serializable]
    public abstract class ConnectionParameter: ISerializable
    {
        /// <summary>
        /// Set only through the constructors, SetEqualTo or deserialization.
        /// </summary>
        public string label { get; private set; }
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ConnectionParameter");

        public ConnectionParameter(string connectionLabel)
        {
            this.label = connectionLabel;
        }

        public ConnectionParameter(ConnectionParameter source)
        {
            this.SetEqualTo(source);
        }

        /// <summary>
        /// Copies the label here, then lets the subclass copy its own fields. SetEqual casts to its
        /// own type, so input must be of the same concrete type.
        /// </summary>
        public void SetEqualTo(ConnectionParameter input)
        {
            label = input.label;
            SetEqual(input);
        }

        // return false if the value is invalid
        abstract public bool IsValid();

        // you must implement this in a derived class - it is not safe to cast in the base class
        // you should check first to see if the input is valid
        abstract protected void SetEqual(ConnectionParameter input);

        /// <summary>
        /// When there might be more than a simple label we need to be able to get
        /// a user-facing string to display in a combo box
        /// </summary>
        /// <returns>The display string.</returns>
        public virtual string GetDisplayString()
        {
            return this.label;
        }

        #region db4o Serialization and De-serialization

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected ConnectionParameter(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.label = (String)info.GetValue("label", typeof(string));
            }
            catch
            {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        virtual public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null label is saved as "Not Set", so it comes back non-null after a round trip.
            info.AddValue("label", label ?? "Not Set");
        }
#endregion
    }
}
