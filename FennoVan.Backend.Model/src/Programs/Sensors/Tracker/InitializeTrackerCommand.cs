/*
 * Sensor command that adds only its own data-type mapping and the default name "Initialize Tracker
 * Cmd"; its sensor reference, loading, saving and drop handling all come from SensorCommand.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Sensors.Tracker
{
    [TypeMapping(typeof(Core.Data.Programs.Sensors.Tracker.InitializeTrackerCommand))]
    public class InitializeTrackerCommand : SensorCommand
    {
        internal InitializeTrackerCommand(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal InitializeTrackerCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        #region Overrides of Item

        public override string DefaultName => "Initialize Tracker Cmd";

        #endregion
    }
}
