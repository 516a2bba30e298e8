/*
 * Sets MakeVertexCloud on each mesh maker's settings as one undoable step. Do records the previous
 * flags and writes the new value. It then collects the toys that each mesh maker's
 * OnCreateOptionsChanged returns and deletes them through their first holders in a nested
 * DeleteCommand. Undo restores the deleted toys first, then puts back the old flags and notifies
 * each mesh maker and the building.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class MakeVertexCloudCommand : CommandBase
    {
        private readonly bool _newValue;
        private readonly List<MeshMaker> _meshMakers;
        private Dictionary<MeshMaker, bool> _previousValues;
        private ICommandBase _deleteCommand;

        public MakeVertexCloudCommand(IFacade facade, bool newValue, IEnumerable<MeshMaker> meshMaker) : base(facade)
        {
            _newValue = newValue;
            // The sequence is enumerated once into a list, so Do and Undo work over the same mesh
            // makers.
            _meshMakers = meshMaker.ToList();
        }

        private void SetValue(MeshMaker meshMaker, bool newValue)
        {
            meshMaker.Settings.MakeVertexCloud = newValue;
        }

        public override async Task Do()
        {
            // A duplicate mesh maker makes ToDictionary throw here, before any setting is changed.
            _previousValues = _meshMakers.ToDictionary(m => m, m => m.Settings.MakeVertexCloud);

            _meshMakers.ForEach(m => SetValue(m, _newValue));

            var toysToBeDeleted = new List<Toy>();
            foreach (var mc in _meshMakers)
            {
                SetValue(mc, _newValue);
                toysToBeDeleted.AddRange(mc.OnCreateOptionsChanged());
            }

            if (toysToBeDeleted.Any())
            {
                _deleteCommand = new DeleteCommand(Facade, toysToBeDeleted.Select(t => t.GetFirstHolderOfMe()), DeletionMode.DeleteAll);
                await DoNestedCommand(_deleteCommand);
            }

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // _deleteCommand stays null when Do found nothing to delete, so Undo then only
            // restores the flags.
            if (_deleteCommand != null)
            {
                await _deleteCommand.Undo();
            }

            foreach (var kvp in _previousValues)
            {
                var mc = kvp.Key;
                SetValue(mc, kvp.Value);
                // Undo calls OnCreateOptionsChanged with true, where Do uses the parameterless
                // call, and does not use the toys it returns.
                mc.OnCreateOptionsChanged(true);
                Facade.Building.OnToyCosmeticChange(mc);
            }

            RequestDirtSweep();
        }

        public override string Description { get => Strings.Make_Vertex_Cloud; set {} }
    }
}
