/*
 * Command that pairs a tool reference with an AlrinorTScanSettings value. The tool is a
 * DependencyProperty: its key goes to the converter on load and it is written as an Id on Convert.
 * The settings are taken from the data item and written back to it whole. As in ChangeToolCommand,
 * changing the tool through the setter or a resolved message schedules this command for an update
 * through the model manager; settings changes do not.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Backend.Model.Tools;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Tools.Tracker.Alrinor
{
    [TypeMapping(typeof(Core.Data.Programs.Tools.Tracker.Alrinor.ChangeTScanSettingsCommand))]
    public class ChangeTScanSettingsCommand : Command
    {
        readonly DependencyProperty _tool;
        Core.Data.Tools.Tracker.Alrinor.AlrinorTScanSettings _settings;

        internal ChangeTScanSettingsCommand(IModelManager modelManager)
            : base(modelManager)
        {
            _tool = new DependencyProperty(this, "Tool", true);
        }

        internal ChangeTScanSettingsCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _tool = new DependencyProperty(this, "Tool", true);

            // A data item of another type leaves the tool unset and the settings at their default.
            if (!(item is Core.Data.Programs.Tools.Tracker.Alrinor.ChangeTScanSettingsCommand changeTool)) return;

            converter.RegisterReference(_tool, changeTool.Tool);

            _settings = changeTool.Settings;
        }

        #region Overrides of Item

        public override string DefaultName => "Change TScan Settings Cmd";

        #endregion

        #region Properties

        public Tool Tool
        {
            get => _tool.Get<Tool>();
            set
            {
                _tool.SetAndNotify(value);
                // A tool change schedules an update; the Settings setter below does not.
                ModelManager.ScheduleUpdate(this);
            }
        }

        public Core.Data.Tools.Tracker.Alrinor.AlrinorTScanSettings Settings
        {
            get => _settings;
            set => Set(ref _settings, value, nameof(Settings));
        }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Tools.Tracker.Alrinor.ChangeTScanSettingsCommand cmd)
            {
                cmd.Tool = Tool?.Id;
                // The settings value is assigned to the data item as it is.
                cmd.Settings = Settings;
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Tool):
                    // An unresolved key changes nothing and schedules no update; a resolved tool
                    // is stored with Set and scheduled, the same as the setter.
                    if (ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out Tool tool))
                    {
                        _tool.Set(tool);
                        ModelManager.ScheduleUpdate(this);
                    }
                    break;

                case nameof(Settings):
                    // The incoming value replaces the settings whole, schedules no update, and
                    // throws on the cast if it is of another type.
                    _settings = (Core.Data.Tools.Tracker.Alrinor.AlrinorTScanSettings)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
