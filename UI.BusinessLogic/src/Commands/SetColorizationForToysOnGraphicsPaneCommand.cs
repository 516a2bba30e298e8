/*
 * Applies one colorization mode to a list of regional-value toys in a given graphics settings
 * object, as an undoable command. Do records each toy's mode before the change and the new mode in
 * two dictionaries, and then hands the new one to SetValues. SetValues writes a dictionary into
 * the settings and asks the facade to redraw the view models of the affected toys. Undo and Redo
 * replay the stored dictionaries, so Do must run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SetColorizationForToysOnGraphicsPaneCommand : CommandBase
    {
        public SetColorizationForToysOnGraphicsPaneCommand(IFacade facade, List<IRegionalValues> colorizableToys, ColorizationMode mode, IGraphicSettings graphicSettings) : base(facade)
        {
            _colorizableToys = colorizableToys;
            _mode = mode;
            _graphicSettings = graphicSettings;
        }

        public override async Task Do()
        {
            // ToDictionary throws on a duplicate key, so the same toy must not appear twice in the
            // list.
            _newValues = _colorizableToys.ToDictionary(c => c, c => _mode);

            // A toy with no stored setting is recorded with the settings' default mode, so undo
            // brings it back to that default.
            _previousValues = _colorizableToys.ToDictionary(regionalValueToy => regionalValueToy,
                regionalValueToy =>
                    _graphicSettings.ToyColorizationSettings.TryGetValue(regionalValueToy, out var currentSetting)
                        ? currentSetting
                        : _graphicSettings.CurrentColorizationMode(regionalValueToy));
            SetValues(_newValues);
        }

        public override async Task Undo()
        {
            SetValues(_previousValues);
        }

        public override async Task Redo()
        {
            SetValues(_newValues);
        }

        public override string Description { get => Strings.Set_Colorization_Mode; set { } }

        /// <summary>
        /// Every key must also be a GARSALIA Toy, because the view-model lookup below casts it to
        /// one.
        /// </summary>
        private void SetValues(Dictionary<IRegionalValues, ColorizationMode> colorizationSettings)
        {
            foreach (var kvp in colorizationSettings)
            {
                _graphicSettings.SetColorizationMode(kvp.Key, kvp.Value);
            }
            Facade.RequestGraphicsUpdateForObjects(colorizationSettings.Keys.Select(regionalValue => Facade.ViewModelForToy((GARSALIA.Data.Framework.Toy)regionalValue)));
        }

        private readonly List<IRegionalValues> _colorizableToys;
        private readonly ColorizationMode _mode;
        private readonly IGraphicSettings _graphicSettings;
        /// <summary>
        /// Null until Do runs.
        /// </summary>
        private Dictionary<IRegionalValues, ColorizationMode> _previousValues;
        private Dictionary<IRegionalValues, ColorizationMode> _newValues;
    }
}
