/*
 * Holds the RMS of a sampled measurement and decides whether to show it. RmsIsVisible combines
 * whether the last measurement was rejected, the ShowRMS switch and a sampling mode that picks one
 * of two tolerance checks. SampleValue shows the stored RMS as a length.
 */
using System;
using GARSALIA.Instruments.Interface;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class MeasurementSamplingViewModel : GarsaliaLightVmBase
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Nullable, but the constructor always assigns it from a double.
        /// </summary>
        private readonly double? _rmsValue;
        private LengthValue _sampleValue;

        public MeasurementSamplingViewModel(IFacade facade, double newRms, bool rejectedLast)
        {
            _facade = facade;
            _rmsValue = newRms;
            RejectedLastMeasurement = rejectedLast;
        }

        public LengthValue SampleValue
        {
            get
            {
                if ( _sampleValue == null )
                {
                    // DataSource returns the same stored RMS each time; the value never changes
                    // after construction.
                    _sampleValue = new LengthValue(() => _facade, () => Strings.RMS_) {DataSource = () => _rmsValue};
                }
                return _sampleValue;
            }
        }

        /// <summary>
        /// A rejected measurement always shows the RMS. Otherwise ShowRMS must be on; then Always
        /// shows it, ExceedsWarning and ExceedsTolerance show it only when that check holds.
        /// Example: ShowRMS on, mode ExceedsWarning, RMS outside the warning tolerance gives true.
        /// </summary>
        public bool RmsIsVisible
        {
            get
            {
                if ( RejectedLastMeasurement )
                {
                    return true;
                }
                if (ApplicationSettings.Instance.ShowRMS && _rmsValue != null)
                {
                   switch (ApplicationSettings.Instance.CurrentSamplingRMSMode)
                   {
                       case ApplicationSettings.SamplingRMSMode.Always:
                           return true;
                       case ApplicationSettings.SamplingRMSMode.ExceedsWarning:
                           return ExceedsWarning;
                       case ApplicationSettings.SamplingRMSMode.ExceedsTolerance:
                           return ExceedsTolerance;
                       default:
                           // Any mode not listed throws instead of hiding the value.
                           throw new ArgumentOutOfRangeException();
                   }
                } return false;
            }
        }

        /// <summary>
        /// The tolerances come from the overwrite profile, while ShowRMS and the mode come from
        /// ApplicationSettings.Instance.
        /// </summary>
        public bool ExceedsWarning => _rmsValue != null && ToleranceHelper.IsOutsideTolerance(_rmsValue.Value, OverwriteSettingsProfile<ApplicationSettings>.Instance.MeasurementRmsWarningTolerance);

        /// <summary>
        /// Same RMS as ExceedsWarning, checked against the rejection tolerance instead.
        /// </summary>
        public bool ExceedsTolerance => _rmsValue != null && ToleranceHelper.IsOutsideTolerance(_rmsValue.Value, OverwriteSettingsProfile<ApplicationSettings>.Instance.MeasurementRmsRejectionTolerance);

        public bool RejectedLastMeasurement { get; }
    }
}
