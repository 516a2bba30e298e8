/*
 * Base class for commands that set one boolean option on a group of cloud bundles; subclasses
 * supply the getter and the setter. Do changes only the bundles whose value differs and remembers
 * their old values. It then deletes the holders of the toys returned by OnCreateOptionsChanged,
 * runs the DoBeforeTheSweep hook and requests a dirt sweep. Undo reverses the delete first, then
 * restores each old value and runs UndoBeforeTheSweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public abstract class SetCloudOptionCommandBase : CommandBase
    {
        private readonly IEnumerable<CloudBundle> _cloudBundles;
        private readonly bool _newValue;
        private Dictionary<CloudBundle, bool> _previousValues;
        private DeleteCommand _deleteCommand;

        protected abstract void SetOptionValue(CloudBundle cloudBundle, bool value);

        protected abstract bool GetOptionValue(CloudBundle cloudBundle);

        protected override bool Undoable => _canUndo;

        private bool _canUndo = true;

        protected SetCloudOptionCommandBase(IFacade facade, IEnumerable<CloudBundle> cloudBundles, bool newValue)
            : base(facade)
        {
            _cloudBundles = cloudBundles;
            _newValue = newValue;
        }

        public override async Task Do()
        {
            // Filtering makes repeat runs harmless. For example, if two bundles already hold the
            // new value and one does not, only that one is changed and recorded.
            var cloudBundles = _cloudBundles.Where(c => !Equals(GetOptionValue(c), _newValue)).ToList();
            _previousValues = cloudBundles.ToDictionary(p => p, GetOptionValue);
            if (!cloudBundles.Any())
            {
                // When no bundle differs, the command marks itself not undoable, and
                // _previousValues is left as an empty map.
                _canUndo = false;
                return;
            }

            var toys = new List<Toy>();
            foreach(var c in cloudBundles)
            {
                SetOptionValue(c, _newValue);
                var t = c.OnCreateOptionsChanged();
                toys.AddRange(t);
            }
            if (toys.Any() == true)
            {
                _deleteCommand = new DeleteCommand(Facade, toys.Select(t => t.GetFirstHolderOfMe()),
                    DeletionMode.DeleteAll);

                await DoNestedCommand(_deleteCommand);
            }

            await DoBeforeTheSweep(cloudBundles);
            RequestDirtSweep();
        }

        protected virtual async Task DoBeforeTheSweep(List<CloudBundle> cloudBundles)
        { }

        public override async Task Undo()
        {
            if (_deleteCommand != null)
            {
                await _deleteCommand.Undo();
            }
            foreach (var p in _previousValues)
            {
                var cloudBundle = p.Key;
                SetOptionValue(cloudBundle, p.Value);
                // The toys returned here are ignored, because the nested delete was already
                // reversed above.
                cloudBundle.OnCreateOptionsChanged();
                Facade.Building.OnToyCosmeticChange(cloudBundle);
            }
            await UndoBeforeTheSweep();
            RequestDirtSweep();
        }
        protected virtual async Task UndoBeforeTheSweep()
        { }
    }
}
