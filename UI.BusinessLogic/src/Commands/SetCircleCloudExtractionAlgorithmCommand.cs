/*
 * Sets the desired circle extraction method in each construction's cloud extraction settings and
 * posts each change. Undo puts back the method each construction had when the command was built,
 * using the same setter.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Constructions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using static GARSALIA.Fitting.Geometry.CircleExtraction;

namespace UI.BusinessLogic.Commands
{
    public class SetCircleCloudExtractionAlgorithmCommand : CommandBase
    {
        private readonly CircleExtractionMethod _newValue;
        public IEnumerable<GeometryConstruction> Constructions { get; }
        private Dictionary<GeometryConstruction, CircleExtractionMethod> _previousValues;

        public SetCircleCloudExtractionAlgorithmCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, CircleExtractionMethod newValue) : base(facade)
        {
            _newValue = newValue;
            // The sequence is stored as given. The constructor and Do each enumerate it, so a
            // deferred query is evaluated once in each.
            Constructions = constructions;
            // The settings are cast to circle settings, so a construction with another kind of
            // extraction settings throws here. A duplicate construction makes ToDictionary throw.
            _previousValues = Constructions.ToDictionary(c => c, c => ((CircleCloudExtractionSettings)c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings).DesiredExtractionMethod);
        }

        private void SetMode(GeometryConstruction construction, CircleExtractionMethod mode)
        {
            ((CircleCloudExtractionSettings)construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings).DesiredExtractionMethod = mode;
            PostChangesToToy(construction);
        }

        public override async Task Do()
        {
            Constructions.ForEach(c => SetMode(c, _newValue));
        }

        public override async Task Undo()
        {
            // Undo iterates the saved dictionary, so each construction gets its own earlier method
            // back.
            _previousValues.ForEach(c => SetMode(c.Key, c.Value));
        }

        public override string Description { get; set; }
    }
}
