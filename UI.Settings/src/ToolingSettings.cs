using System.Collections.Generic;
using UI.Settings.Base;
using UI.Settings.SettingsModels;

namespace UI.Settings
{
    /// <summary>
    /// The user's tooling (probe/target) definitions, kept across sessions; the tooling manager sets
    /// or edits the list and saves.
    /// </summary>
    [Setting(SettingType.Application)]
    public class ToolingSettings : OverwriteSettingsProfile<ToolingSettings>, IManuallySave
    {
        public List<ToolingDefinition> ToolingProfiles { get; set; } = new List<ToolingDefinition>();

        private const int _codeSchema = 0;
        public override ulong FileSchema { get; protected set; } = _codeSchema;
        protected override ulong CodeSchema => _codeSchema;
    }
}
