using Newtonsoft.Json;

namespace UI.Settings.Base
{
    /// <summary>
    /// One settings profile per class: <see cref="Instance"/> is read from its JSON file
    /// (JsonSettingsManager) on first use, or made with defaults when there is none, and
    /// <see cref="Save"/> overwrites the file. A profile that is not <see cref="IManuallySave"/> is
    /// saved on every property change. A read of <see cref="Instance"/> from inside the profile's own
    /// construction (a setter's event whose handler reads the profile) gets the profile being built.
    /// </summary>
    public abstract class OverwriteSettingsProfile<T> : ResettableSettingsBase, ISettingsSchema
        where T : OverwriteSettingsProfile<T>, new()
    {
        private static readonly object _lock = new object();
        private static T _instance;
        private static bool _reading;
        private static bool _isNew;

        protected OverwriteSettingsProfile()
        {
            if (_reading && _instance == null)
                _instance = (T)this;
        }

        public static T Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null && !_reading)
                    {
                        _reading = true;
                        T loaded;
                        try
                        {
                            _isNew = !JsonSettingsManager.RetrieveSettings(out loaded);
                        }
                        finally
                        {
                            _reading = false;
                        }
                        if (!(loaded is IManuallySave))
                            loaded.PropertyChanged += (s, e) => Save();
                        _instance = loaded;
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// True while the profile has no settings file: none was read when <see cref="Instance"/> was
        /// (which this reads first), and no <see cref="Save"/> has written one since.
        /// </summary>
        public static bool IsNew { get { _ = Instance; return _isNew; } }

        public static bool Save()
        {
            var saved = JsonSettingsManager.SaveSettings(Instance, out _);
            _isNew &= !saved;
            return saved;
        }

        /// <summary>Schema of the data held (as read from disk until brought up to date).</summary>
        public abstract ulong FileSchema { get; protected set; }

        /// <summary>Schema this code writes.</summary>
        protected abstract ulong CodeSchema { get; }

        [JsonIgnore]
        public bool DiskIsOlder { get; set; }

        [JsonIgnore]
        public bool DiskIsNewer { get; set; }

        /// <summary>
        /// Told the schema of the file on disk, answers whether to keep the new (default) instance
        /// instead of reading the file: a file written by a newer program cannot be read by this code.
        /// An older file is read and brought up to date by the class's own OnDeserialized.
        /// </summary>
        public bool LoadNew(ulong oldSchema)
        {
            DiskIsOlder = oldSchema < CodeSchema;
            DiskIsNewer = oldSchema > CodeSchema;
            return DiskIsNewer;
        }
    }
}
