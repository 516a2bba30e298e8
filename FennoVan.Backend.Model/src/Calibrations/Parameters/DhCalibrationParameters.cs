/*
 * Calibration parameters holding four doubles, A, Alpha, D and Theta, alongside the inherited
 * component reference. All four follow the same path: copied from a matching data item in the
 * constructor, exposed through Set-based properties, written back in Convert, and replaced
 * directly when a property change message names them.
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
    [TypeMapping(typeof(FennoVan.Core.Data.Calibrations.Parameters.DhCalibrationParameters))]
    public class DhCalibrationParameters : CalibrationParameters
    {
        private double _a;
        private double _alpha;
        private double _d;
        private double _theta;

        internal DhCalibrationParameters(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal DhCalibrationParameters(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Any other object leaves all four values at 0.0.
            if (!(item is FennoVan.Core.Data.Calibrations.Parameters.DhCalibrationParameters dataItem))
                return;
            _a = dataItem.A;
            _alpha = dataItem.Alpha;
            _d = dataItem.D;
            _theta = dataItem.Theta;
        }

        public override string DefaultName => "Dh Parameters";

        public double A
        {
            get => _a;
            set => Set(ref _a, value);
        }

        public double Alpha
        {
            get => _alpha;
            set => Set(ref _alpha, value);
        }

        public double D
        {
            get => _d;
            set => Set(ref _d, value);
        }

        public double Theta
        {
            get => _theta;
            set => Set(ref _theta, value);
        }

        /// <summary>
        /// The four fields are copied before base.Convert, which writes the component id.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Calibrations.Parameters.DhCalibrationParameters dataItem)
            {
                dataItem.A = A;
                dataItem.Alpha = Alpha;
                dataItem.D = D;
                dataItem.Theta = Theta;
            }
            base.Convert(converter, item);
        }

        /// <summary>
        /// Writes the backing fields directly instead of going through the setters. Names not
        /// listed here reach only base.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(A):
                    // Every value must be a boxed double; a boxed int or float makes the unboxing
                    // cast throw.
                    _a = (double) newValue;
                    break;
                case nameof(Alpha):
                    _alpha = (double) newValue;
                    break;
                case nameof(D):
                    _d = (double) newValue;
                    break;
                case nameof(Theta):
                    _theta = (double) newValue;
                    break;
            }
            // Base runs for every name, including the four handled above, so a Component change is
            // still resolved there.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
