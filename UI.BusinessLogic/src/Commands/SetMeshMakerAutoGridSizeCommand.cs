/*
 * Turns automatic grid sizing on or off for a set of mesh makers as one undoable command. Makers
 * already at the requested setting are skipped. If every maker is already there, the command is
 * not undoable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetMeshMakerAutoGridSizeCommand : CommandBase
    {
        private readonly IEnumerable<MeshMaker> _makers;
        private bool _newValue;
        private Dictionary<MeshMaker, double> _oldGridSizes;
        private Dictionary<MeshMaker, bool> _oldAutos;

        protected override bool Undoable => _canUndo;

        public override string Description
        {
            get { return Strings.ToggleMeshMakerAutoGridSize; }
            set { }
        }
        private bool _canUndo = true;

        public SetMeshMakerAutoGridSizeCommand(IFacade facade, IEnumerable<MeshMaker> makers, bool newValue)
            : base(facade)
        {
            _makers = makers;
            _newValue = newValue;
        }

        public override async Task Do()
        {
            // toChange is a deferred query that is re-run on each enumeration, so both snapshots
            // below are taken before the loop flips AutoGridSize.
            var toChange = _makers.Where(m => m.Settings.GridSettings.AutoGridSize != _newValue);
            if (!toChange.Any())
            {
                _canUndo = false;
                return;
            }
            _oldGridSizes = toChange.ToDictionary(m => m, m => m.Settings.GridSettings.GridSize);
            // Every maker in toChange had the opposite setting, so its old flag is simply the
            // negation of the new value.
            _oldAutos = toChange.ToDictionary(m => m, m => !_newValue);

            foreach (var m in toChange)
            {
                m.Settings.GridSettings.AutoGridSize = _newValue;
                // Turning auto on replaces the size with GetAutoGridSize. Turning it off keeps the
                // current size, even one that was set automatically.
                m.Settings.GridSettings.GridSize = _newValue ? m.GetAutoGridSize() : m.Settings.GridSettings.GridSize;
                m.OnThingChangedAutoCancel();
            }
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            if (!_canUndo)
                return;

            foreach (var m in _oldAutos)
            {
                m.Key.Settings.GridSettings.AutoGridSize = m.Value;
            }

            // Sizes are restored after the flags, and OnThingChangedAutoCancel is called once for
            // each restored maker.
            foreach (var m in _oldGridSizes)
            {
                m.Key.Settings.GridSettings.GridSize = m.Value;
                m.Key.OnThingChangedAutoCancel();
            }

            RequestDirtSweep();
        }
    }
}
