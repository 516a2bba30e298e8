/*
 * Applies one `RadialOffset` value to the circle cloud-extraction settings of the given
 * constructions, with undo. The constructor saves each construction's old value. `Do` writes the
 * new value and posts the change per construction, and `Undo` restores the saved values, each
 * followed by a dirt sweep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Constructions;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{

    public class SetRadialOffsetCloudSettingCommand : CommandBase
    {
        private readonly double _newValue;
        private Dictionary<GeometryConstruction, double> _previousValues;

        public IEnumerable<GeometryConstruction> Constructions { get; }

        public override string Description { get; set; } = Strings.Set_Cloud_Extraction_Radial_Offset;

        public SetRadialOffsetCloudSettingCommand(IFacade facade, IEnumerable<GeometryConstruction> constructions, double newValue) : base(facade)
        {
            _newValue = newValue;
            Constructions = constructions;
            // Saved at creation, not in `Do`, so `Undo` restores creation-time values. A
            // construction listed twice throws in `ToDictionary`, and settings that are not
            // `CircleCloudExtractionSettings` give null from `as` and throw.
            _previousValues = Constructions.ToDictionary(c => c, c => (c.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as CircleCloudExtractionSettings).RadialOffset);
        }

        private void SetValue(GeometryConstruction construction, double value)
        {
            (construction.GetConstructionBehaviorSettingsViewModel(Facade).CloudExtractionSettings as CircleCloudExtractionSettings).RadialOffset = value;
            PostChangesToToy(construction, true, true);
        }

        public override async Task Do()
        {
            // `Constructions` is walked again here, so a deferred sequence is re-evaluated.
            Constructions.ForEach(c => SetValue(c, _newValue));
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(c => SetValue(c.Key, c.Value));
            RequestDirtSweep();
        }
    }
}
