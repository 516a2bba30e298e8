/*
 * Undoable command that sets the cloud extraction tolerance on a set of geometry constructions and
 * gives each one back its own earlier tolerance on undo. Every write goes through SetMode, which
 * updates the construction's behavior settings view model and then posts the change to the toy.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using System.Collections.Generic;
using GARSALIA.GDT;
using GARSALIA.Fitting;
using System.Linq;

namespace UI.BusinessLogic.Commands
{
    public class SetCloudExtractionToleranceCommand : CommandBase
    {
        public IEnumerable<GeometryConstruction> Constructions { get; }
        private readonly double _newValue;
        private readonly Dictionary<GeometryConstruction, double> _previousValues;

        public SetCloudExtractionToleranceCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue): base(facade)
        {
            _newValue = newValue;
            Constructions = constructions;
            // Old tolerances are captured here in the constructor, not in Do, so undo restores the
            // values seen when the command was built; ToDictionary throws if the same construction
            // appears twice.
            _previousValues = Constructions.ToDictionary(c => c, c => c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings.Tolerance);
        }

        private void SetMode(GeometryConstruction construction, double value)
        {
            var vm = construction.GetConstructionBehaviorSettingsViewModel(Facade);
            vm.CloudExtractionSettings.Tolerance = value;
            PostChangesToToy(construction);
        }

        public async override System.Threading.Tasks.Task Do()
        {
            Constructions.ForEach(c =>
            {
                SetMode(c, _newValue);
            });
        }

        public async override System.Threading.Tasks.Task Undo()
        {
            _previousValues.ForEach(c =>
            {
                SetMode(c.Key, c.Value);
            });

        }

        public override string Description { get; set; }
    }
}
