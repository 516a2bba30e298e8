/*
 * Calibration parameters with six doubles, X, Y, Z, Rx, Ry and Rz, next to the inherited component
 * reference. Values are copied from a matching data item in the constructor and exposed through
 * Set-based properties. Convert writes them back before the base conversion adds the component id.
 * Property change messages overwrite the matching field directly and are then passed to base.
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
    [TypeMapping(typeof(FennoVan.Core.Data.Calibrations.Parameters.TransformCalibrationParameters))]
    public class TransformCalibrationParameters : CalibrationParameters
    {
        /// <summary>
        /// All six fields stay at 0.0 until a data item or a setter supplies a value.
        /// </summary>
        private double _x;
        private double _y;
        private double _z;
        private double _rx;
        private double _ry;
        private double _rz;
        
        internal TransformCalibrationParameters(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal TransformCalibrationParameters(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Any other object leaves all six values at 0.0.
            if (!(item is FennoVan.Core.Data.Calibrations.Parameters.TransformCalibrationParameters dataItem))
                return;

            // Each field is copied one to one. Keep this block, Convert and OnPropertyChanged in
            // step when adding a value.
            _x = dataItem.X;
            _y = dataItem.Y;
            _z = dataItem.Z;
            _rx = dataItem.Rx;
            _ry = dataItem.Ry;
            _rz = dataItem.Rz;
        }

        public override string DefaultName => "Transform Parameters";

        public double X
        {
            get => _x;
            set => Set(ref _x, value);
        }

        public double Y
        {
            get => _y;
            set => Set(ref _y, value);
        }

        public double Z
        {
            get => _z;
            set => Set(ref _z, value);
        }

        public double Rx
        {
            get => _rx;
            set => Set(ref _rx, value);
        }

        public double Ry
        {
            get => _ry;
            set => Set(ref _ry, value);
        }

        public double Rz
        {
            get => _rz;
            set => Set(ref _rz, value);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            // A data item of another type gets none of these values, only what base writes.
            if (item is FennoVan.Core.Data.Calibrations.Parameters.TransformCalibrationParameters dataItem)
            {
                dataItem.X = X;
                dataItem.Y = Y;
                dataItem.Z = Z;
                dataItem.Rx = Rx;
                dataItem.Ry = Ry;
                dataItem.Rz = Rz;
            }
            // The component id is written by base after the six values.
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // Applies an incoming change straight to the backing field, bypassing the setters. An
            // unmatched name changes nothing here.
            switch (propertyName)
            {
                case nameof(X):
                    // Each case unboxes the message value as double; a boxed int such as 1 throws
                    // instead of becoming 1.0.
                    _x = (double) newValue;
                    break;
                case nameof(Y):
                    _y = (double) newValue;
                    break;
                case nameof(Z):
                    _z = (double) newValue;
                    break;
                case nameof(Rx):
                    _rx = (double) newValue;
                    break;
                case nameof(Ry):
                    _ry = (double) newValue;
                    break;
                case nameof(Rz):
                    _rz = (double) newValue;
                    break;
            }
            // Base runs for every name, so a Component message is still resolved there.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
