/*
 * A command that refers to a calibration, mapped to the data-layer ActivateCalibrationCommand. The
 * reference lives in a DependencyProperty created in both constructors; when loading, the stored
 * key is registered with the converter instead of being resolved in the constructor. Convert
 * writes back the calibration's Id, and the property-changed hook resolves an incoming key through
 * the model manager before setting it.
 */
using FennoVan.Backend.Model.Calibrations;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Programs.Calibration;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Programs.Calibration
{
    [TypeMapping(typeof(Core.Data.Programs.Calibration.ActivateCalibrationCommand))]
    public class ActivateCalibrationCommand : Commands.Command
    {
        #region ctor
        internal ActivateCalibrationCommand(IModelManager modelManager)
            : base(modelManager)
        {
            // Must exist before anything reads or sets Calibration, since the property delegates
            // straight to it.
            _calibration =  new DependencyProperty(this, nameof(Calibration), true);
        }

        internal ActivateCalibrationCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Created before the type check, so the field is set even when item is not the
            // matching data type.
            _calibration = new DependencyProperty(this, nameof(Calibration), true);

            if (!(item is Core.Data.Programs.Calibration.ActivateCalibrationCommand command))
                return;

            // A null key registers nothing and the calibration stays unset.
            if (command.Calibration != null)
                converter.RegisterReference(_calibration, command.Calibration);
        }
        #endregion

        #region properties
        public GraphicLayer Layer => GraphicLayer.Image;
        public override string DefaultName => "Activate Calibration Cmd";

        private readonly DependencyProperty _calibration;
        public Calibrations.Calibration Calibration
        {
            get => _calibration.Get<Calibrations.Calibration>();
            // Setting goes through SetAndNotify on the dependency property, not through Set.
            set => _calibration.SetAndNotify(value);
        }
        #endregion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Calibration.ActivateCalibrationCommand command)
            {
                // An unset calibration is stored as a null reference.
                command.Calibration = Calibration?.Id;
            }
            base.Convert(converter, item);
        }

        #region hooks
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // newValue is read as a BfKey; anything else becomes null through as. Only when
            // TryResolve finds a Calibration is the property updated, otherwise the current value
            // stays.
            if (propertyName == nameof(Calibration) && ModelManager.TryResolve(newValue as BfKey, out Calibrations.Calibration newCalibration))
            {
                _calibration.SetAndNotify(newCalibration);
            }

            // Base handling runs whether or not resolution succeeded.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
