/*
 * Instrument-level preferences persisted as JSON: the default hardware profile key, the
 * auto-connect and connect-on-file-open flags, the recently used instruments, and the keys of the
 * last chosen model and instrument. Only [JsonProperty] members are written, so the live model and
 * instrument objects stay in memory while their identifying keys are stored. The flag setters and
 * the default-key setter call Save as soon as the value really changes. After loading, files older
 * than schema 3 have their instrument settings reset.
 */
using GARSALIA.Instruments;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using UI.Settings.Base;
using Prism.Events;
using UI.Interfaces.Settings.Instruments;
using UI.Interfaces.Data;
using GARSALIA.Core;

namespace UI.Settings
{
    [Setting(SettingType.Instrument)]
    [JsonObject(MemberSerialization.OptIn)]
    public class InstrumentAppDefaultSettings : OverwriteSettingsProfile<InstrumentAppDefaultSettings>, IManuallySave
    {
        #region GDTProfile Properties
        bool _instrumentConnectOnFileOpen = false;
        #endregion

        #region Instrument Properties
        [NonSerialized]
        private IInstrumentAddInInfo _lastSelectedInstrument;
        [NonSerialized]
        private IInstrumentOem _lastSelectedModel;
        private SafeObservableCollection<string> _recentInstruments;
        private string _defaultInstKey; // AKA Hardware Profile
        private bool _instrumentAutoConnect = false;
        private string _lastInstrumentOEMKey;
        private string _lastInstrumentTokenKey;
        #endregion

        [NonSerialized]
        public bool ProcessIsolation = true;

        /// <summary>
        /// Targets the latest file schema.
        /// </summary>
        [JsonProperty]
        public override ulong FileSchema { get; protected set; } = _codeSchema;
        /// <summary>
        /// The current schema. The FileSchema initializer uses it so that a new instance counts as
        /// current, and OnDeserialized stamps it after any reset.
        /// </summary>
        const ulong _codeSchema = 3;

        #region Instrument Properties
        [JsonProperty]
        public string LastSelectedModelKey
        {
            get { return _lastInstrumentOEMKey; }
            // The private setter lets only this class and the JSON serializer assign the key; the
            // LastSelectedModel setter writes the field directly.
            private set
            {
                _lastInstrumentOEMKey = value;
                RaisePropertyChanged(nameof(LastSelectedModelKey));
            }
        }

        [JsonProperty]
        public string LastSelectedInstrumentKey
        {
            get { return _lastInstrumentTokenKey; }
            private set
            {
                _lastInstrumentTokenKey = value;
                RaisePropertyChanged(nameof(LastSelectedInstrumentKey));
            }
        }

        [JsonIgnore]
        public IInstrumentOem LastSelectedModel
        {
            get { return _lastSelectedModel; }
            set
            {
                // Null and the already-held object are ignored, so the selection cannot be cleared
                // here; any other value has its Name stored as the persisted key.
                if (value != null && value != _lastSelectedModel)
                {
                    _lastSelectedModel = value;
                    _lastInstrumentOEMKey = value.Name;

                }
            }
        }

        [JsonIgnore]
        public IInstrumentAddInInfo LastSelectedInstrument
        {
            get { return _lastSelectedInstrument; }
            set
            {
                // Follows the same rule as LastSelectedModel, storing the instrument's ModelId as
                // the persisted key.
                if (value != null && value != _lastSelectedInstrument)
                {
                    _lastSelectedInstrument = value;
                    _lastInstrumentTokenKey = value.ModelId;
                }
            }
        }

        [JsonProperty]
        public string DefaultInstrumentKey
        {
            get { return _defaultInstKey; }
            set
            {
                // Returning early on an unchanged value avoids a change notification and a Save
                // call for each redundant assignment.
                if (_defaultInstKey == value)
                {
                    return;
                }
                _defaultInstKey = value;
                RaisePropertyChanged(nameof(DefaultInstrumentKey));
                Save();
            }
        }

        [JsonProperty]
        public bool InstrumentAutoConnect
        {
            get { return _instrumentAutoConnect; }
            set
            {
                if (_instrumentAutoConnect == value)
                {
                    return;
                }
                _instrumentAutoConnect = value;
                RaisePropertyChanged(nameof(InstrumentAutoConnect));
                Save();
            }
        }

        #region GDTProfile Properties
        [JsonProperty]
        public bool InstrumentConnectOnFileOpen
        {
            get { return _instrumentConnectOnFileOpen; }
            set
            {
                if (_instrumentConnectOnFileOpen == value)
                {
                    return;
                }
                _instrumentConnectOnFileOpen = value;
                RaisePropertyChanged(nameof(InstrumentConnectOnFileOpen));
                Save();
            }
        }
        #endregion

        [JsonProperty]
        public SafeObservableCollection<string> RecentInstruments
        {
            // Created lazily so callers never get null, including after a load that left the field
            // unset.
            get { return _recentInstruments ?? (_recentInstruments = new SafeObservableCollection<string>()); }
            private set
            {
                _recentInstruments = value;
                RaisePropertyChanged(nameof(RecentInstruments));
            }
        }
        #endregion

        // Sets instrument related settings to defaults
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // For example, a file stored with schema 2 gets an empty recent list, an empty default
            // key and auto-connect turned off, and is then stamped 3. InstrumentConnectOnFileOpen
            // and the last-selected keys are kept.
            if (FileSchema < 3)
            {
                LoadDefaults();
            }
            FileSchema = _codeSchema;
        }

        // Sets instrument related settings to defaults
        private void LoadDefaults()
        {
            // Goes through the setters, so a changed default key or auto-connect flag triggers
            // Save during loading.
            RecentInstruments = new SafeObservableCollection<string>();
            DefaultInstrumentKey = "";
            InstrumentAutoConnect = false;

        }

        protected override ulong CodeSchema
        {
            get { return _codeSchema; }
        }
    }
}
