using System.Runtime.Serialization;
using UI.Settings.Base;

namespace UI.Settings
{
    /// <summary>
    /// LastNoticeDaysLeft is 0 until first set, since LoadDefaults assigns nothing.
    /// </summary>
    [Setting(SettingType.Application)]
    public class LicenseState : OverwriteSettingsProfile<LicenseState>
    {
        /// <summary>
        /// Settings for when we last informed the user that the license will expire soon.
        /// </summary>
        public int LastNoticeDaysLeft { get { return Get<int>(); } set { Set(value); } }

        #region Settings Profile
        /// <summary>
        /// Schema of file on disk. Used to determine if the object needs to be upgraded.
        /// </summary>
        public override ulong FileSchema { get; protected set; }

        /// <summary>
        /// Schema of file in code. Used to determine when the file needs to write changes.
        /// </summary>
        protected override ulong CodeSchema
        {
            get { return _codeSchema; }
        }
        private const int _codeSchema = 0;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // With a code schema of 0, any file whose schema is below 1 enters here. LoadDefaults
            // is empty, so only FileSchema changes.
            if (FileSchema < 1)
            {
                LoadDefaults();
            }
            FileSchema = _codeSchema;
        }

        /// <summary>
        /// Sets license settings to defaults
        /// </summary>
        private void LoadDefaults()
        {
        }
        #endregion
    }
}
