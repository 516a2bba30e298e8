/*
 * Calibration parameters with five doubles, ZeroOffset, GearRatio and three TorsionalElasticity
 * components X, Y and Z, next to the inherited component reference. Values are copied from a
 * matching data item in the constructor and exposed through Set-based properties. Convert writes
 * them back before the base conversion adds the component id. Property change messages overwrite
 * the matching field directly and are always passed on to base.
 */
using System;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Calibrations.Parameters;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Calibrations.Parameters
{
    [TypeMapping(typeof(FennoVan.Core.Data.Calibrations.Parameters.JointCalibrationParameters))]
    public class JointCalibrationParameters : CalibrationParameters
    {
        /// <summary>
        /// All five fields default to 0.0 until a data item or a setter supplies a value.
        /// </summary>
        private double _zeroOffset;
        private double _gearRatio;
        private double _torsionalElasticityX;
        private double _torsionalElasticityY;
        private double _torsionalElasticityZ;

        internal JointCalibrationParameters(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal JointCalibrationParameters(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Any other object leaves all five values at 0.0 and skips the copying below.
            if (!(item is FennoVan.Core.Data.Calibrations.Parameters.JointCalibrationParameters dataItem))
                return;
            // The copy order differs from the field order, but each of the five fields is assigned
            // exactly once. Keep this list, Convert and OnPropertyChanged in step when adding a
            // value.
            _gearRatio = dataItem.GearRatio;
            _torsionalElasticityX = dataItem.TorsionalElasticityX;
            _torsionalElasticityY = dataItem.TorsionalElasticityY;
            _torsionalElasticityZ = dataItem.TorsionalElasticityZ;
            _zeroOffset = dataItem.ZeroOffset;
        }

        public override string DefaultName => "Joint Parameters";

        public double ZeroOffset
        {
            get => _zeroOffset;
            set => Set(ref _zeroOffset, value);
        }

        public double GearRatio
        {
            get => _gearRatio;
            set => Set(ref _gearRatio, value);
        }

        public double TorsionalElasticityX
        {
            get => _torsionalElasticityX;
            set => Set(ref _torsionalElasticityX, value);
        }

        public double TorsionalElasticityY
        {
            get => _torsionalElasticityY;
            set => Set(ref _torsionalElasticityY, value);
        }

        public double TorsionalElasticityZ
        {
            get => _torsionalElasticityZ;
            set => Set(ref _torsionalElasticityZ, value);
        }

        /// <summary>
        /// Each value is copied one to one; no unit or range conversion happens here.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Calibrations.Parameters.JointCalibrationParameters dataItem)
            {
                dataItem.GearRatio = GearRatio;
                dataItem.TorsionalElasticityX = TorsionalElasticityX;
                dataItem.TorsionalElasticityY = TorsionalElasticityY;
                dataItem.TorsionalElasticityZ = TorsionalElasticityZ;
                dataItem.ZeroOffset = ZeroOffset;
            }
            // The component id is written by base after the joint values.
            base.Convert(converter, item);
        }

        /// <summary>
        /// Applies an incoming change straight to the backing field, bypassing the setters. An
        /// unmatched name changes nothing here.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(ZeroOffset):
                    // Each case unboxes the message value as double; a boxed int such as 0 throws
                    // instead of becoming 0.0.
                    _zeroOffset = (double) newValue;
                    break;
                case nameof(GearRatio):
                    _gearRatio = (double) newValue;
                    break;
                case nameof(TorsionalElasticityX):
                    _torsionalElasticityX = (double) newValue;
                    break;
                case nameof(TorsionalElasticityY):
                    _torsionalElasticityY = (double) newValue;
                    break;
                case nameof(TorsionalElasticityZ):
                    _torsionalElasticityZ = (double) newValue;
                    break;
            }
            // Base runs for every name, so a Component message is still handled by
            // CalibrationParameters.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
