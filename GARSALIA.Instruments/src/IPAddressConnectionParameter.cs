namespace GARSALIA.Instruments {
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using Logging;
    using static System.Net.NetworkInformation.IPStatus;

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
    [Serializable()]
    public class IPAddressConnectionParameter : ConnectionParameter, INotifyPropertyChanged {
        /// <summary>
        /// Starts empty and is replaced by the constructor default, so it is never null after
        /// construction.
        /// </summary>
        public String ipAddress = "";
        /// <summary>
        /// Public and replaceable. IsCurrentConnectable discards a reply when this is swapped
        /// during a send.
        /// </summary>
        public Ping _ping = new Ping();
        public bool _checkingIp = false;
        public bool CheckingIp
        {
            get
            {
                return _checkingIp;
            }

            // Raises PropertyChanged only on a real change, so repeated sets with the same value
            // stay silent.
            private set
            {
                if (_checkingIp == value) return;
                _checkingIp = value;
                this.RaisePropertyChanged();
            }
        }

        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        public IPAddressConnectionParameter(string defaultIP = "") : base("IP") {
            ipAddress = defaultIP;
        }
        public IPAddressConnectionParameter(IPAddressConnectionParameter source) : base(source.label) {
            SetEqualTo(source);
        }

        /// <summary>
        /// The semaphore allows one check at a time; later calls wait their turn. An address that
        /// fails ValidCheck returns false without pinging. The ping times out after 300
        /// milliseconds, and any exception counts as unreachable.
        /// </summary>
        public async Task<bool> IsCurrentConnectable(string newAddress) {
            bool result = false;
            await _semaphore.WaitAsync();
            try {
            await Task.Run(async () => {
                if (!ValidCheck(newAddress)) {
                    return;
                }
                CheckingIp = true;
                await Task.Run(() => {
                    try {
                        // Note that there is race condition here _ping may be replaced by other threads
                        Ping ping = _ping;
                        PingReply pingReply = _ping.Send(newAddress, 300);
                        // The ping is sent through _ping, not the local copy. A changed reference
                        // means the reply belongs to a replaced pinger, so result stays false.
                        if (ping != _ping) {
                            // pinger changed while waiting ping answer
                            // we can't use answer
                            // skip!
                            return;
                        }
                        result = (pingReply != null) &&
                                  (pingReply.Status == Success);
                    }
                    catch {
                        result = false;
                    }
                    finally {
                        // Cleared in finally so the busy flag never stays set after an exception.
                        CheckingIp = false;
                    }
                });
            });
            }
            finally {
                // Runs even if the awaited work throws, so the semaphore is always released.
                _semaphore.Release();
            }
            return result;
        }

        public override bool IsValid() {
            return ValidCheck(this.ipAddress);
        }

        static public bool ValidCheck(string ip) {
            IPAddress address;
            if (IPAddress.TryParse(ip, out address)) {
                int i = ip.Count(c => c == '.');
                return (i == 3);
            }
            else {
                return false;
            }
        }

        // you must implement this in a derived class - it is not safe to cast in the base class
        // you should check first to see if the input is valid
        override protected void SetEqual(ConnectionParameter input) {
            var other = (IPAddressConnectionParameter)input;
            this.ipAddress = other.ipAddress;
        }

        /// <summary>
        /// Return our IPAddress - or "none set"
        /// </summary>
        /// <returns>The display string.</returns>
        public override string GetDisplayString() {
            if(this.ipAddress.Length > 0)
            {
                return this.ipAddress;
            }
            else
            {
                return "none set";
            }
        }

        #region db4o Serialization and De-serialization

        /// <summary>
        /// The event is excluded so that subscribers are not written into the settings file.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Needed to Implement ISerializable for custom serialization.
        /// </summary>
        /// <param name="info">to add the item.</param>
        /// <param name="context">in which it is happening.</param>
        protected IPAddressConnectionParameter(SerializationInfo info, StreamingContext context) : base(info, context) {
            try {
                this.ipAddress = (String)info.GetValue("ipAddress", typeof(string));
            }
            catch {
            }
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        override public void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("ipAddress", ipAddress);
        }
        #endregion
    }
}
