/*
 * Switches automatic cloud extraction on or off for each construction and posts each change. Undo
 * restores each construction's earlier flag through the same setter. Earlier flags are read in the
 * constructor, and a duplicate construction makes ToDictionary throw there.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetCloudExtractionAutoModeCommand : CommandBase
    {
        private readonly bool _newValue;
        public IEnumerable<GeometryConstruction> Constructions { get; }
        private Dictionary<GeometryConstruction, bool> _previousValues;

        public SetCloudExtractionAutoModeCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, bool newValue) : base(facade)
        {
            _newValue = newValue;
            Constructions = constructions;
            _previousValues = Constructions.ToDictionary(c => c, c => c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings.Automatic);
        }

        private void SetMode(GeometryConstruction construction, bool mode)
        {
            construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings.Automatic = mode;

            // Turning automatic mode off also updates the construction's extraction settings from
            // its nominal. An undo that returns a construction to false repeats that update.
            if(mode == false)
            {
                construction.SetAutoCloudExtractionSettingsFromNominal();
            }

            // The change is posted in both cases, after any update from the nominal, so listeners
            // see the final settings.
            PostChangesToToy(construction);
        }

        public override async Task Do()
        {
            Constructions.ForEach(c => SetMode(c, _newValue));
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetMode(c.Key, c.Value));
        }

        public override string Description { get; set; }
    }
}
