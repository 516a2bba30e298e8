/*
 * Changes the point cloud extraction method on a set of geometry constructions, as an undoable
 * command. The constructor records each construction's current method, read from its behavior
 * settings view model. Do applies one method to every construction and then requests a single dirt
 * sweep. Undo restores the recorded methods and sweeps once as well.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using GARSALIA.Geometry;

namespace UI.BusinessLogic.Commands
{
    public class SetExtractionModeCommand : CommandBase
    {
        public List<GeometryConstruction> Toys { get; }
        private readonly PointCloudExtractionSettings.ExtractionMethods _newMode;

        private IEnumerable<PointBehavior> PointBehaviors => Toys.Select(c => c.Behavior as PointBehavior);

        /// <summary>
        /// Keyed by construction, so passing the same construction twice makes ToDictionary throw
        /// in the constructor.
        /// </summary>
        public Dictionary<GeometryConstruction, PointCloudExtractionSettings.ExtractionMethods> _previousModes;

        public SetExtractionModeCommand(IFacade facade, IEnumerable<GeometryConstruction> toys, PointCloudExtractionSettings.ExtractionMethods newMode) : base(facade)
        {
            _newMode = newMode;
            Toys = toys.ToList();
            _previousModes = Toys.ToDictionary(t => t, t => ((t.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as PointCloudExtractionSettings).ExtractionMode));
        }

        /// <summary>
        /// Casts the cloud extraction settings to PointCloudExtractionSettings and writes the mode.
        /// It then posts the change with false as the second argument. The dirt sweep is left to Do
        /// and Undo, which request it once after their loops.
        /// </summary>
        private void SetExtractionMode(GeometryConstruction toy, PointCloudExtractionSettings.ExtractionMethods newMode)
        {
            (toy.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as PointCloudExtractionSettings).ExtractionMode = newMode;
            PostChangesToToy(toy, false);
        }
        public override async Task Do()
        {
            Toys.ForEach(t => SetExtractionMode(t, _newMode));
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _previousModes.ForEach(t => SetExtractionMode(t.Key, t.Value));
            RequestDirtSweep();
        }

        public override string Description { get; set; }
    }
}
