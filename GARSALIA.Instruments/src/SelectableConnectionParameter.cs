namespace GARSALIA.Instruments
{
    using System;
    using System.Runtime.Serialization;
    using Core;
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

    [Serializable]
    public class SelectableConnectionParameter<TConParam>: ConnectionParameter, ISelectableConnectionParameter
        where TConParam : ConnectionParameter
    {
        /// <summary>
        /// Shares its logger name with ConnectionParameter.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ConnectionParameter");

        public bool selected;

        private ConnectionParameter _connectionParameter;

        public ConnectionParameter ConnectionParameter => this._connectionParameter;

        public TConParam ConnParam => this.ConnectionParameter as TConParam;

        /// <summary>
        /// The wrapper takes the wrapped parameter's label and holds the same instance, not a copy.
        /// It starts unselected.
        /// </summary>
        public SelectableConnectionParameter(TConParam connectionParam): base(connectionParam.label)
        {
            this._connectionParameter = connectionParam;
            this.selected             = false;
        }

        public SelectableConnectionParameter(SelectableConnectionParameter<TConParam> source): base(source.label)
        {
            SetEqualTo(source);
        }

#region db4o Serialization and De-serialization

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected SelectableConnectionParameter(SerializationInfo info, StreamingContext context): base(info, context)
        {
            try
            {
                selected             = (bool)info.GetValue("selected", typeof(bool));
                // Any failure leaves the values read so far in place. If this read fails, the
                // wrapped parameter stays null and IsValid reports false.
                _connectionParameter = (ConnectionParameter)info.GetValue("connectionParam", typeof(ConnectionParameter));
            }
            catch (Exception ex)
            {
                logger.Warn("Unable to restore the selectable connection parameter " + label, ex);
            }
        }

        /// <summary>
        /// Implement the IsValid method to roll-up our ConnectionParameter
        /// </summary>
        /// <returns><c>true</c>, if valid was ised, <c>false</c> otherwise.</returns>
        public override bool IsValid()
        {
            // Validity is decided entirely by the wrapped parameter.
            return _connectionParameter != null && _connectionParameter.IsValid();
        }

        // you must implement this in a derived class - it is not safe to cast in the base class
        // you should check first to see if the input is valid
        override protected void SetEqual(ConnectionParameter input)
        {
            var other           = (SelectableConnectionParameter<TConParam>)input;
            this.selected       = other.selected;
            // Holds the same instance as the other wrapper rather than a copy, so edits through
            // either wrapper affect both. A wrapped value that is not a TConParam becomes null
            // here.
            this._connectionParameter = other.ConnParam;
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("selected", selected);
            info.AddValue("connectionParam", _connectionParameter);
        }
    #endregion

    #region ISelectableConnectionParameter implementation
        /// <summary>
        /// Implementation of the Selected Wrapper
        /// </summary>
        /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
        public bool Selected
        {
            get => this.selected;
            set => this.selected = value;
        }
#endregion
    }
}
