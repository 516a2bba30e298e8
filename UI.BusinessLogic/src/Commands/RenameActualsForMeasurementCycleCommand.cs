/*
 * Renames the measured actual points of a point-group measurement cycle to their nominals' names.
 * The base class records the original names of every sibling of the affected toys and temporarily
 * gives those toys GUID names, so that old names do not block the new ones.
 * FindUniqueNameAndChange then restores each original name and issues a recorded RenameToyCommand
 * only where the final name differs. The subclass runs the steps in a fixed order: BeforeDo,
 * collect siblings, drop the nominals, RenameToysToGuids, rename the actuals, AfterDo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public abstract class RenameActualsToMatchNominalsCommandBase : CommandBase
    {
        /// <summary>
        /// Holds the nested renames in the order they were done; Undo and Redo replay them.
        /// </summary>
        private readonly List<RenameToyCommand> _renameCommands = new List<RenameToyCommand>();
        /// <summary>
        /// Maps each tracked toy to its name before the command. Entries are removed as toys are
        /// handled, and AfterDo sets the map to null.
        /// </summary>
        protected Dictionary<Toy, string> _originalNames = new Dictionary<Toy, string>();
        /// <summary>
        /// Becomes true after the first real rename. It drives Undoable and the dirt sweep in
        /// AfterDo.
        /// </summary>
        private bool _canUndo;

        protected RenameActualsToMatchNominalsCommandBase(IFacade facade) : base(facade)
        {
        }

        protected abstract InputBucket Container { get; }

        protected bool BeforeDo()
        {
            if (Container == null)
            {
                LastResult = false;
                LastException = new CommandFailureException("Container cannot be null!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives every toy the subclass did not rename its original name back, adding asterisks if
        /// that name is now taken. The keys are copied with ToList because FindUniqueNameAndChange
        /// removes entries during the loop.
        /// </summary>
        protected async Task AfterDo()
        {
            foreach (Toy toyToRename in _originalNames.Keys.ToList())
            {
                var proposedName = _originalNames[toyToRename];
                await FindUniqueNameAndChange(toyToRename, proposedName);
            }
            _originalNames = null;
            if (_canUndo)
                RequestDirtSweep();
        }

        protected void PutAllSiblingsInDictionary(Toy candidateToy)
        {
            var cubbies = candidateToy.GetCubbiesWhoHoldMe();
            foreach (var cubby in cubbies)
            {
                // The siblings include the candidate itself, and ContainsKey stops toys shared by
                // several parents from being added twice.
                var siblings = cubby.Parent.GetDirectChildToys();
                foreach (var sib in siblings)
                {
                    if (_originalNames.ContainsKey(sib))
                        continue;
                    _originalNames.Add(sib, sib.Name);
                }
            }
        }

        protected async Task FindUniqueNameAndChange(Toy toyToRename, string proposedName)
        {
            // A toy not in the map was either removed as a nominal or already renamed once; it
            // gets an error toast and keeps its current name.
            if (!_originalNames.ContainsKey(toyToRename))
            {
                var toast = new ExclamationShowToastPayload(Strings.ActualIsOwnNominal, ToastSeverity.Error);
                GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toast);
                return;
            }

            // Example: if a sibling already holds "P1", the proposal becomes "P1*", and if that is
            // also taken, "P1**".
            while (!toyToRename.WillNameBeUniqueInFirstHolderLocation(proposedName))
            {
                proposedName = proposedName + "*";
            }

            // The original name is restored directly and not through a command, so that
            // RenameToyCommand records the original as the old name. An unchanged final name
            // creates no undo entry.
            toyToRename.Name = _originalNames[toyToRename];
            if (!string.Equals(toyToRename.Name, proposedName))
            {
                var renameCmd = new RenameToyCommand(this.Facade, toyToRename, proposedName, true);
                await this.DoNestedCommand(renameCmd);
                _canUndo = true;
                _renameCommands.Add(renameCmd);
            }

            // The entry is removed so that AfterDo does not handle this toy again.
            _originalNames.Remove(toyToRename);
        }

        protected void RenameToysToGuids()
        {
            foreach (Toy toy in _originalNames.Keys)
            {
                // These temporary names are assigned directly and are not recorded for undo.
                toy.Name = Guid.NewGuid().ToString();
            }
        }
        protected override bool Undoable => _canUndo;

        public override async Task Undo()
        {
            // Reverse changes the list in place. Undo and Redo each reverse it, so with renames
            // [a, b, c], Undo runs c, b, a and a following Redo runs a, b, c.
            _renameCommands.Reverse();
            foreach (RenameToyCommand renameCmd in _renameCommands)
            {
                await renameCmd.Undo();                
            }            
            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            _renameCommands.Reverse();
            foreach (RenameToyCommand renameCmd in _renameCommands)
            {
                await renameCmd.Redo();
            }
            RequestDirtSweep();
        }
    }

    public class RenameActualsForMeasurementCycleCommand : RenameActualsToMatchNominalsCommandBase
    {
        private readonly PointGroupMeasurementCycle _cycle;
        public override string Description { get; set; } = Strings.RenameActualsToMatchNominals;

        public RenameActualsForMeasurementCycleCommand(IFacade facade,
            PointGroupMeasurementCycle cycle) : base(facade)
        {
            this._cycle = cycle;
        }

        protected override InputBucket Container => this._cycle;

        public override async Task Do()
        {
            if (!BeforeDo())
                return;
            var cycResult = _cycle.CycleResultItems;
            // With no results, Do returns before anything is renamed, and the command stays
            // non-undoable.
            if (cycResult?.Any() != true)
                return;

            var results = cycResult.ToList();
            foreach (var measRes in results)
            {
                PointToy bestPoint = measRes.Actual;
                PointToy nomToy = measRes.Nominal;
                if (nomToy == null)
                    continue;
                PointToy closestPoint = bestPoint;
                if (closestPoint != null)
                {
                    PutAllSiblingsInDictionary(closestPoint);
                    // The extra entities are tracked too, so that the names of their siblings are
                    // recorded.
                    var extraPoints = measRes.EntitiesToDelete?.ToList();
                    if (extraPoints != null)
                    {
                        foreach (Toy extraPoint in extraPoints)
                        {
                            if (extraPoint != closestPoint)
                                PutAllSiblingsInDictionary(extraPoint);
                        }
                    }
                }
            }

            foreach (var measRes in results)
            {
                // Nominals are taken out of the map so that they keep their names and are not
                // given GUID names.
                if (measRes.Nominal != null && _originalNames.ContainsKey(measRes.Nominal))
                    _originalNames.Remove(measRes.Nominal);
            }

            // From here on, every tracked toy holds a temporary GUID name until it is renamed or
            // restored.
            RenameToysToGuids();

            foreach (var measRes in results)
            {
                PointToy bestPoint = measRes.Actual;
                PointToy nomToy = measRes.Nominal;
                if (nomToy == null)
                    continue;
                PointToy closestPoint = bestPoint;
                if (closestPoint != null)
                {
                    // Example: for nominal "N5", the actual becomes "N5" and two extra points
                    // become "N5*" and "N5**", since each later proposal collides with the earlier
                    // result.
                    await FindUniqueNameAndChange(closestPoint, nomToy.Name);
                    var extraPoints = measRes.EntitiesToDelete?.ToList();
                    if (extraPoints != null)
                    {
                        foreach (Toy extraPoint in extraPoints)
                        {
                            if (extraPoint != closestPoint)
                                await FindUniqueNameAndChange(extraPoint, nomToy.Name + "*");
                        }
                    }
                }
            }

            await AfterDo();
        }
    }
}
