/*
 * Sensor command that adds only its own data-type mapping and the default name "Stop Measurement
 * Cmd"; both constructors pass their arguments straight through to SensorCommand.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Sensors
{
    [TypeMapping(typeof(Core.Data.Programs.Sensors.StopMeasuringCommand))]
    public class StopMeasuringCommand : SensorCommand
    {
        internal StopMeasuringCommand(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal StopMeasuringCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        #region Overrides of Item

        public override string DefaultName => "Stop Measurement Cmd";

        #endregion
    }
}
