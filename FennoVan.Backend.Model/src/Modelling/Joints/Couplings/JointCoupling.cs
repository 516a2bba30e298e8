/*
 * Coupling that adds a ratio, a flag for whether that ratio is calibrated, and a reference to its
 * coupling calibration parameters. The ratio and the flag are copied from the data item on load
 * and written back in Convert. The parameters reference is registered with the converter on load
 * and saved as an Id. OnPropertyChanged writes remote changes into the fields or resolves an
 * incoming key.
 */
using FennoVan.Backend.Model.Calibrations.Parameters;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Modelling.Joints.Couplings
{
    [TypeMappingAttribute(typeof (Core.Data.Modelling.Joints.Couplings.JointCoupling))]
    public class JointCoupling : Coupling
    {
        private readonly DependencyProperty _calibrationParameters;

        /// <summary>
        /// By default the ratio is marked for calibration and starts at 0 until it is loaded or
        /// set.
        /// </summary>
        private bool _calibrateRatio = true;
        private double _ratio;

        internal JointCoupling(IModelManager modelManager)
            : base(modelManager)
        {
            _calibrationParameters = new DependencyProperty(this, nameof(CalibrationParameters));
        }

        internal JointCoupling(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _calibrationParameters = new DependencyProperty(this, nameof (CalibrationParameters));

            var coupling = item as Core.Data.Modelling.Joints.Couplings.JointCoupling;
            // A data item of another type leaves these defaults in place and registers no
            // parameters reference.
            if (coupling == null) return;

            _ratio = coupling.Ratio;
            _calibrateRatio = coupling.CalibrateRatio;
            converter.RegisterReference(_calibrationParameters, coupling.CalibrationParameters);
        }

        public override string DefaultName => @"Joint Coupling";

        public CouplingCalibrationParameters CalibrationParameters
        {
            get { return _calibrationParameters.Get<CouplingCalibrationParameters>(); }
            set { _calibrationParameters.SetAndNotify(value); }
        }

        public bool CalibrateRatio
        {
            get { return _calibrateRatio; }
            set { Set(ref _calibrateRatio, value, nameof(CalibrateRatio)); }
        }

        public double Ratio
        {
            get { return _ratio; }
            set { Set(ref _ratio, value, nameof(Ratio)); }
        }
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            var coupling = item as Core.Data.Modelling.Joints.Couplings.JointCoupling;
            if(coupling != null)
            {
                coupling.Ratio = Ratio;
                coupling.CalibrateRatio = CalibrateRatio;
                // Saved as the parameters' Id, or as null when none are attached.
                coupling.CalibrationParameters = CalibrationParameters?.Id;
            }

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // A null key clears the parameters. An unresolved key keeps the old set.
                case nameof (CalibrationParameters):
                    _calibrationParameters.SetFromKey<CouplingCalibrationParameters>(newValue);
                    break;

                case nameof (CalibrateRatio):
                    // Fields are written directly, not through the setters. The casts need a boxed
                    // bool here and a boxed double for Ratio, and throw otherwise.
                    _calibrateRatio = (bool) newValue;
                    break;

                case nameof (Ratio):
                    _ratio = (double) newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
