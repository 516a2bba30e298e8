/*
 * Sets one minimum coverage value on a group of constructions through each construction's behavior
 * view model and posts the change to every construction. Undo restores each construction's own
 * previous value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SetMinCoverageValueCommand : CommandBase
    {
        private readonly double _newValue;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        /// <summary>
        /// Filled at the start of each Do, so Undo restores the values seen by the latest Do;
        /// ToDictionary throws if a construction appears twice.
        /// </summary>
        private Dictionary<GeometryConstruction, double> _previousValues;

        public SetMinCoverageValueCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;
            Constructions = constructions;
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            construction.GetConstructionBehaviorViewModel(Facade).MinCoverageValue = value;
            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            _previousValues = Constructions.ToDictionary(c => c, c => c.GetConstructionBehaviorViewModel(Facade).MinCoverageValue);
            Constructions.ForEach(c => SetValue(c, _newValue));
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));
        }

        /// <summary>
        /// Has no default text and holds whatever a caller assigns.
        /// </summary>
        public override string Description { get; set; }
    }
}
