namespace GARSALIA.Instruments
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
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

    /// <summary>
    /// ConnectionAttributes
    /// ConnectionAttributes will be specific for each instrument type
    /// ConnectionAttributes are defined in the PlugIn and provide hints about the Instrument connection process
    /// </summary>
    [Serializable]
    public class ConnectionAttributes
    {
#region Private Data
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ConnectionAttributes");
        public string modelFileName;
#endregion
#region Properties
        /// <summary>
        /// This is provided in the serialized version so that if the xml model file is changed, the
        /// serialized version can be changed in accordance with that new model file.
        /// </summary>
        public string modelID { get; set; }

        /// <summary>
        /// This just flags weather or not there are any connection paramters that need to be satisfied to connect to
        /// an instrument. No parameters means loading the connection page will be skipped.  If there are parameters, user
        /// needs to satisfy those before connecting
        /// </summary>
        public bool hasConnectionParameters { get; set; }

        /// <summary>
        /// Can the application search for known instruments and parameters to satisfy connecting to those instruments
        /// If not, user must specify the connection manually
        /// </summary>
        public bool canDiscoverParameters { get; set; }

        public bool canAcceptReinitializeCommand { get; set; }
        /// <summary>
        /// Signals that for this instrument, it is ok to have more than one instrument of this type connected at one time.
        /// </summary>
        /// If not then application presents a user warning that the instrument of this type is already
        /// active and prevents the connection
        public bool okToConnectMultipleInstruments { get; set; }

        public bool hasSimulator { get; set; }

        public bool runSimulator { get; set; }

        public bool hasLevelComp { get; set; }

        public bool setLevelCompOn { get; set; }
#endregion

        /// <summary>
        /// An instrument may have a number of required connection parameters - such as IPAddress or no extra
        /// depending on the instrument.  Each entry into this list will have a UI presentation, so an IPAddress,
        /// will have a place to type in the address, but the comm port might be the default value.
        /// </summary>

        public List<ConnectionParameter> parameters = new List<ConnectionParameter>();

        /// <summary>
        /// The default Constructor.
        /// </summary>
        public ConnectionAttributes()
        {
            hasConnectionParameters      = false;
            canDiscoverParameters        = false;
            canAcceptReinitializeCommand = false;
            okToConnectMultipleInstruments        = false;
            hasSimulator = false;
            runSimulator = false;
            modelID = "none set";
            hasLevelComp = false;
            setLevelCompOn = true;
        }

        /// <summary>
        /// The Copy Constructor.
        /// </summary>
        /// <param name="connectionAttributes">The ConnectionAttribute we will copy.</param>
        public ConnectionAttributes(ConnectionAttributes connectionAttributes)
        {
            modelID = connectionAttributes.modelID;
            // A source with a null or empty parameter list leaves this instance with its own empty
            // list rather than null.
            if((connectionAttributes.parameters != null) && connectionAttributes.parameters.Any())
            {
                foreach(ConnectionParameter cp in connectionAttributes.parameters)
                {
                    // Each parameter is copied through MakeCopy, so later edits to this instance's
                    // parameters never reach the source.
                    parameters.Add(cp.MakeCopy());
                }
            }
            hasConnectionParameters      = connectionAttributes.hasConnectionParameters;
            canDiscoverParameters        = connectionAttributes.canDiscoverParameters;
            canAcceptReinitializeCommand = connectionAttributes.canAcceptReinitializeCommand;
            okToConnectMultipleInstruments        = connectionAttributes.okToConnectMultipleInstruments;
            hasSimulator = connectionAttributes.hasSimulator;
            runSimulator = connectionAttributes.runSimulator;
            hasLevelComp = connectionAttributes.hasLevelComp;
            setLevelCompOn = connectionAttributes.setLevelCompOn;
        }

        /// <summary>
        /// Unlike the copy constructor, this shares the parameter objects of att instead of copying
        /// them. Each one is added and then set equal to itself, so afterwards both lists hold the
        /// same instances.
        /// </summary>
        public void SetEqualTo(ConnectionAttributes att)
        {
            modelID = att.modelID;
            parameters.Clear();
            for (int i = 0; i < att.parameters.Count; i++)
            {
                parameters.Add(att.parameters[i]);
                parameters[i].SetEqualTo(att.parameters[i]);
            }
            hasConnectionParameters = att.hasConnectionParameters;
            canDiscoverParameters = att.canDiscoverParameters;
            canAcceptReinitializeCommand = att.canAcceptReinitializeCommand;
            okToConnectMultipleInstruments = att.okToConnectMultipleInstruments;
            hasSimulator = att.hasSimulator;
            runSimulator = att.runSimulator;
            hasLevelComp = att.hasLevelComp;
            setLevelCompOn = att.setLevelCompOn;
        }

        /// <summary>
        /// Convert the Attributes to String.
        /// </summary>
        /// <returns> the string rep.</returns>
        public override string ToString()
        {
            // The escaped backslash puts a literal backslash and "n" into the text, not a line
            // break.
            string str = "Connection Parameters:\\n";
            str += "  modelID: " + modelID + "\\n";
            str += "  hasConnectionParameters = " + hasConnectionParameters.ToString() + "\\n";
            str += "  canDiscoverParameters = " + canDiscoverParameters.ToString() + "\\n";
            foreach(ConnectionParameter item in this.parameters)
            {
                // The parameter's string is built and then discarded, so parameters never appear
                // in the output.
                item.ToString();
            }
            str += "  hasSimulator: " + hasSimulator.ToString() + "\\n";
            str += "  runSimulator: " + runSimulator.ToString() + "\\n";
            str += "  hasLevelComp: " + hasLevelComp.ToString() + "\\n";
            str += "  setLevelCompOn: " + setLevelCompOn.ToString() + "\\n";
            return str;
        }

#region Serialization and De-serialization
        /// <summary>
        /// Serialize - write this out to a file for future use.
        /// </summary>
        public void Serialize()
        {
            var bf = new BinaryFormatter();
            FileStream dataStream = null;
            try
            {
                // Open a file and serialize the object into it in binary format.
                dataStream = new FileStream(Path.Combine(Globals.SettingsFilePath, modelID + "Settings.xml"), FileMode.OpenOrCreate);
                bf.Serialize(dataStream, this);
            }
            finally
            {
                if(dataStream != null)
                {
                    dataStream.Close();
                }
            }
        }

        /// <summary>
        /// DeSerialize - deserialize from a binary file.
        /// </summary>
        /// <returns>Success.</returns>
        public bool DeSerialize()
        {
            string filename = Path.Combine(Globals.SettingsFilePath, modelID + "Settings.xml");
            if(!File.Exists(filename))
            {
                return false;
            }

            try
            {
                var dataStream = new FileStream(filename, FileMode.Open);
                // The binder rejects any type outside the connection settings set, so a file
                // naming another type fails and lands in the catch below.
                var bf = new BinaryFormatter { Binder = new ConnectionAttributesBinder() };
                var a = (ConnectionAttributes)bf.Deserialize(dataStream);
                this.parameters = a.parameters;
                // When Deserialize throws, this line is skipped and the stream is left open until
                // it is collected.
                dataStream.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected ConnectionAttributes(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // saved the parameters
                parameters = (List<ConnectionParameter>)info.GetValue("parameters", typeof(List<ConnectionParameter>));
            }
            catch
            {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // save the registered parameter list
            info.AddValue("parameters", parameters);
        }

        /// <summary>
        /// Limits the types that may be read back from a settings file to the connection settings types.
        /// </summary>
        private sealed class ConnectionAttributesBinder: SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // First tries the normal assembly-qualified lookup. It then falls back to
                // assemblies already loaded in the domain whose full name matches exactly.
                Type type = Type.GetType(typeName + ", " + assemblyName, false)
                    ?? AppDomain.CurrentDomain.GetAssemblies()
                                .Where(asm => asm.FullName == assemblyName)
                                .Select(asm => asm.GetType(typeName, false))
                                .FirstOrDefault(t => t != null);
                if(type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed in connection settings: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                return type == typeof(ConnectionAttributes)
                    || type == typeof(List<ConnectionParameter>)
                    || type == typeof(ConnectionParameter[])
                    || typeof(ConnectionParameter).IsAssignableFrom(type)
                    || type.IsPrimitive || type.IsEnum || type == typeof(string);
            }
        }
#endregion
        /// <summary>
        /// We anticipate only one selectable parameter of each concrete type. Look for the first matching
        /// concrete type and return it if it exists.
        /// </summary>
        public ISelectableConnectionParameter GetSelectable<TConParam>()
            => parameters.OfType<ISelectableConnectionParameter>().ToList().FirstOrDefault(p => p.ConnectionParameter.GetType() == typeof(TConParam));

        /// <summary>
        /// Selected ConnectionParameters are the ones that are provided to the InstrumentServer in
        /// refreshing an instrument. We anticipate one selected parameter per type of ConnectionParameter
        /// </summary>
        public ISelectableConnectionParameter Selected => parameters.OfType<ISelectableConnectionParameter>().FirstOrDefault(p => p.Selected == true);

        /// <summary>
        /// Helper method to get the actual ConnectionParameter out of our selected wrapper
        /// </summary>
        public ConnectionParameter SelectedConnectionParameter => Selected?.ConnectionParameter;

        /// <summary>
        /// Clears every selection first so that exactly one wrapper ends up selected. If no
        /// wrapper's parameter equals toSelect's, FirstOrDefault returns null and setting Selected
        /// throws.
        /// </summary>
        public void SetSelected(ISelectableConnectionParameter toSelect)
        {
            var selectableParameters = parameters.OfType<ISelectableConnectionParameter>().ToList();

            // first set all selection to false
            selectableParameters.ForEach(s => s.Selected = false);
            selectableParameters.FirstOrDefault(s => s.ConnectionParameter.Equals(toSelect.ConnectionParameter)).Selected = true;
        }

        /// <summary>
        /// Prefers a bare IP parameter over one inside a selectable wrapper. Returns null if
        /// neither is present.
        /// </summary>
        public IPAddressConnectionParameter GetIpAddressConnectionParameter
        {
            get
            {
                IPAddressConnectionParameter ipp = parameters.OfType<IPAddressConnectionParameter>().FirstOrDefault();
                if(ipp == null)
                {
                    // try to fetch a selectable version
                    SelectableConnectionParameter<IPAddressConnectionParameter> ipSelectable = parameters.OfType<SelectableConnectionParameter<IPAddressConnectionParameter>>().FirstOrDefault();
                    ipp = ipSelectable?.ConnParam;
                }
                return ipp;
            }
        }

        /// <summary>
        /// Same lookup order as the IP getter: bare parameter first, then the first wrapped one,
        /// otherwise null.
        /// </summary>
        public CommPortConnectionParameter GetCommPortConnectionParameter
        {
            get
            {
                CommPortConnectionParameter cpp = parameters.OfType<CommPortConnectionParameter>().FirstOrDefault();
                if(cpp == null)
                {
                    // try to fetch a selectable version
                    SelectableConnectionParameter<CommPortConnectionParameter> cpSelectable = parameters.OfType<SelectableConnectionParameter<CommPortConnectionParameter>>().FirstOrDefault();
                    cpp = cpSelectable?.ConnParam;
                }
                return cpp;
            }
        }
    }
}
