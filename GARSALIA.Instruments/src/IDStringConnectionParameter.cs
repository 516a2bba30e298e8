namespace GARSALIA.Instruments
{
    using System;
    using System.Runtime.Serialization;
    using Logging;

    [Serializable()]
    public class IDStringConnectionParameter : ConnectionParameter, ISerializable
    {
        /// <summary>
        /// An empty or null id makes the parameter invalid. A null id would also throw in
        /// GetDisplayString.
        /// </summary>
        public string id = "";

        public IDStringConnectionParameter(string connectionLabel, string defaultID = ""): base(connectionLabel)
        {
            id = defaultID;
        }

        public IDStringConnectionParameter(IDStringConnectionParameter source): base(source.label)
        {
            SetEqualTo(source);
        }

        public override bool IsValid()
        {
            return (!String.IsNullOrEmpty(this.id));
        }

        // you must implement this in a derived class - it is not safe to cast in the base class
        // you should check first to see if the input is valid
        override protected void SetEqual(ConnectionParameter input)
        {
            var other = (IDStringConnectionParameter)input;
            this.id   = other.id;
        }

        /// <summary>
        /// Return our ID - or "none set"
        /// </summary>
        /// <returns>The display string.</returns>
        public override string GetDisplayString()
        {
            if(this.id.Length > 0)
            {
                return this.id;
            }
            else
            {
                return "none set";
            }
        }

        #region db4o Serialization and De-serialization

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected IDStringConnectionParameter(SerializationInfo info, StreamingContext context): base(info, context)
        {
            try
            {
                // A failed read leaves id as the empty string.
                this.id = (String)info.GetValue("id", typeof(string));
            }
            catch
            {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        override public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // save the id
            info.AddValue("id", this.id);
        }
    #endregion
    }
}
