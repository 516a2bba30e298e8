/*
 * Model class for tool calibration parameters, mapped to the data-layer type of the same name.
 * Both constructors only forward to TransformCalibrationParameters, so the only behaviour set here
 * is the default name.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Calibrations.Parameters;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Calibrations.Parameters
{
    [TypeMapping(typeof(FennoVan.Core.Data.Calibrations.Parameters.ToolCalibrationParameters))]
    public class ToolCalibrationParameters : TransformCalibrationParameters
    {
        internal ToolCalibrationParameters(IModelManager modelManager) : base(modelManager)
        {
        }

        internal ToolCalibrationParameters(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Tool Parameters";
    }
}
