using System.Collections.Generic;
using UI.Settings.Base;

namespace UI.Settings
{
    /// <summary>
    /// Placement of each persistent window, by the window's settings key.
    /// </summary>
    [Setting(SettingType.Application)]
    public class WindowsSettings : OverwriteSettingsProfile<WindowsSettings>, IManuallySave
    {
        public Dictionary<string, WindowSettings> Windows { get; set; } = new Dictionary<string, WindowSettings>();

        /// <summary>The entry for the key; isNew tells that it was made now (nothing stored yet).</summary>
        public WindowSettings GetOrCreateSettings(string key, out bool isNew)
        {
            lock (Windows)
            {
                isNew = !Windows.TryGetValue(key, out var settings);
                if (isNew)
                    Windows[key] = settings = new WindowSettings();
                return settings;
            }
        }

        private const int _codeSchema = 0;
        public override ulong FileSchema { get; protected set; } = _codeSchema;
        protected override ulong CodeSchema => _codeSchema;
    }
}
