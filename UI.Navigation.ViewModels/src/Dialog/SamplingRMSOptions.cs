/*
 * Exposes the RMS sampling options, and every bound value reads and writes the shared
 * ApplicationSettings instance. The show and reject toggles write their setting directly and then
 * call ProcessorRefresh, so values that depend on them are evaluated again. The reject toggle is
 * enabled only while ShowRMS is on. The warning and rejection tolerances are not written directly.
 * Each returns a SetPropertyAndReorderCollectionCommand built over both fields, and both
 * tolerances have a minimum of 0.
 */
using System.Collections.Generic;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.Commands;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels.Dialog
{
    public class SamplingRMSOptions : RefreshableVmBase
    {
        private readonly IFacade _facade;

        /// <summary>
        /// Resolved on every access, so it always points at whatever instance
        /// OverwriteSettingsProfile currently holds.
        /// </summary>
        public ApplicationSettings Settings => OverwriteSettingsProfile<ApplicationSettings>.Instance;

        public SamplingRMSOptions(IFacade facade)
        {
            _facade = facade;
        }

        [Refreshable]
        public BoolValue ShowRMS => _showRMS ?? (_showRMS = new BoolValue(() => Strings.Show)
        {
            DataSource = () => Settings.ShowRMS,
            OnUserChanged = () =>
            {
                Settings.ShowRMS = _showRMS.BuildingValue;
                // The refresh is needed because RejectMeasurementsOutsideOfTolerance checks
                // ShowRMS in its EnabledCheck. Without it the reject toggle's enabled state would
                // lag.
                ProcessorRefresh();
                return null;
            }
        });
        private BoolValue _showRMS;

        [Refreshable]
        public LengthValue SamplingRMSWarning => _samplingRMSWarning ?? (_samplingRMSWarning = new LengthValue(() => _facade, () => Strings.Warning)
        {
            DataSource = () => Settings.MeasurementRmsWarningTolerance,
            // This command inverts the warning and error values if it goes beyond those bounds
            OnUserChanged = () =>
            {
                var warning = Settings.GetPropOrField(nameof(Settings.MeasurementRmsWarningTolerance));
                var error = Settings.GetPropOrField(nameof(Settings.MeasurementRmsRejectionTolerance));
                // The warning field is the target of the new value. The list always names warning
                // first and rejection second, which gives the command the order the two fields are
                // kept in.
                return new SetPropertyAndReorderCollectionCommand(_facade, _samplingRMSWarning.BuildingValue, warning, new List<IPropFieldEx> { warning, error }, Settings);
            },
            MinValue = 0,
        });
        private LengthValue _samplingRMSWarning;

        [Refreshable]
        public LengthValue SamplingRMSTolerance => _samplingRMSTolerance ?? (_samplingRMSTolerance = new LengthValue(() => _facade, () => Strings.Tolerance)
        {
            DataSource = () => Settings.MeasurementRmsRejectionTolerance,
            // This command inverts the warning and error values if it goes beyond those bounds
            OnUserChanged = () =>
            {
                var warning = Settings.GetPropOrField(nameof(Settings.MeasurementRmsWarningTolerance));
                var error = Settings.GetPropOrField(nameof(Settings.MeasurementRmsRejectionTolerance));
                // Same as the warning setter, except the rejection field is the target. The list
                // order stays warning, then rejection.
                return new SetPropertyAndReorderCollectionCommand(_facade, _samplingRMSTolerance.BuildingValue, error, new List<IPropFieldEx> { warning, error }, Settings);
            },
            MinValue = 0,
        });
        private LengthValue _samplingRMSTolerance = null;

        [Refreshable]
        public BoolValue RejectMeasurementsOutsideOfTolerance => _rejectMeasurementsOutsideOfTolerance ?? (_rejectMeasurementsOutsideOfTolerance = new BoolValue(() => Strings.When_out_of_RMS_sampling_tolerance)
        {
            DataSource = () => Settings.RejectMeasurementIfOutsideRmsTolerance,
            OnUserChanged = () =>
            {
                Settings.RejectMeasurementIfOutsideRmsTolerance = _rejectMeasurementsOutsideOfTolerance.BuildingValue;
                // Refreshes all bound values after the setting changes, matching the ShowRMS
                // toggle.
                ProcessorRefresh();
                return null;
            },
            EnabledCheck = () => Settings.ShowRMS
        });
        private BoolValue _rejectMeasurementsOutsideOfTolerance;
    }
}
