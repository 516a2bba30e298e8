/*
 * Switches the colored-cloud option on a set of alignments as one undoable step. Do first runs a
 * nested command that removes color bar overlays for the alignments. When a cloud is requested, it
 * then makes every CloudToy and CloudBundle under each alignment's actual input bucket visible.
 * Finally it runs the private SetColoredCloudCommand, which records each alignment's previous
 * MakeColoredCloud flag, writes the new one and deletes the toys the alignment behavior returns.
 * Undo and Redo replay the recorded nested commands and then request a dirt sweep.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class CreateColoredCloudCommand : CommandBase
    {
        public bool CreateCloud { get; }
        public IEnumerable<Alignment> Alignments { get; }

        public CreateColoredCloudCommand(IFacade facade, IEnumerable<Alignment> alignments, bool createCloud) 
            : base(facade)
        {
            CreateCloud = createCloud;
            Alignments = alignments;
        }

        public override bool IsCancelable => true;

        public override async Task Do()
        {
            // Overlays are removed before the setting changes, whether the cloud is being turned
            // on or off.
            var deleteInstancesCmd = new DeletingColorBarOverlayCommand(Facade, Alignments);

            await DoNestedCommand(deleteInstancesCmd);

            if (CreateCloud)
            {
                var buckets = Alignments.Select(align => align.GetActualInputBucket()).ToList();
                var cloudToys = new List<Toy>();
                // CloudToy and CloudBundle children are gathered separately and appended into one
                // list, so a single visibility command covers both kinds.
                cloudToys.AddRange(buckets.SelectMany(buck => buck.GetSpecificChildToysAndDrillContainers<CloudToy>()));
                cloudToys.AddRange(buckets.SelectMany(buck => buck.GetSpecificChildToysAndDrillContainers<CloudBundle>()));
                // make any clouds created translucent
                var setVisCmd = new SetVisibilityCommand(Facade, cloudToys, VisibilityState.Visible);
                await DoNestedCommand(setVisCmd);
            }
          
            // ToList enumerates Alignments once, so the nested command keeps a fixed list to read
            // in Do and to restore in Undo.
            await DoNestedCommand(new SetColoredCloudCommand(Facade, Alignments.ToList(), CreateCloud));

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Reverse reorders the shared nested command list in place before the loop, so the
            // most recently done nested command is undone first.
            _nestedCommands.Reverse();
            foreach (var command in _nestedCommands)
            {
                await command.Undo();
            }

            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            _nestedCommands.Reverse();
            foreach (var command in _nestedCommands)
            {
                await command.Redo();
            }

            RequestDirtSweep();
        }

        public override string Description
        {
            // The setter is empty, so an assigned description is discarded and the localized
            // string is always returned.
            get => Localization.Strings.Create_Error_Cloud;
            set {}
        }

        private class SetColoredCloudCommand : CommandBase
        {
            private readonly List<Alignment> _alignments;
            private readonly bool _createCloud;
            private Dictionary<Alignment, bool> _previousValues;
            private DeleteCommand _deleteExistingClouds;

            public SetColoredCloudCommand(IFacade facade, List<Alignment> alignments, bool createCloud) : base(facade)
            {
                _alignments = alignments;
                _createCloud = createCloud;
            }

            public override bool IsCancelable => true;

            public override async Task Do()
            {
                // Previous flags are captured before any alignment is changed, and Undo writes
                // them back; a duplicate alignment in the list makes ToDictionary throw here,
                // before anything changes.
                _previousValues = _alignments.ToDictionary(a => a, a => GetSettings(a).MakeColoredCloud);

                var toysToBeDeleted = new List<Toy>();
                foreach (var alignment in _alignments)
                {
                    toysToBeDeleted.AddRange(GetToysToBeDeleted(alignment, _createCloud));
                    // Cancellation is checked after each alignment, so flags already written for
                    // earlier alignments stay changed when the command stops here.
                    CancelToken?.Token.ThrowIfCancellationRequested();
                }

                if (toysToBeDeleted.Any())
                {
                    // Each toy is deleted through its first holder, and the DeleteCommand is kept
                    // in a field so Undo can restore the deleted toys; it stays null when nothing
                    // is deleted.
                    _deleteExistingClouds = new DeleteCommand(Facade, toysToBeDeleted.Select(t => t.GetFirstHolderOfMe()),
                        DeletionMode.DeleteAll);

                    await DoNestedCommand(_deleteExistingClouds);
                }
            }

            public override async Task Undo()
            {
                if (_deleteExistingClouds != null)
                {
                    await _deleteExistingClouds.Undo();
                }

                // After the deleted toys are restored, each old flag is written back and the
                // behavior is notified with true, where GetToysToBeDeleted passes false, before
                // the cosmetic change is announced to the building.
                foreach (var kvp in _previousValues)
                {
                    var alignment = kvp.Key;
                    GetSettings(alignment).MakeColoredCloud = kvp.Value;
                    GetCloudToCadBeh(alignment).OnCreateColoredCloudSettingChanged(alignment, true);
                    Building.OnToyCosmeticChange(alignment);
                }
            }

            public override string Description { get; set; }

            private AlignmentCloudToCADOrMesh GetCloudToCadBeh(Alignment a) => (AlignmentCloudToCADOrMesh)a.Behavior;

            private AlignmentCloudtoCADOrMeshSettings GetSettings(Alignment a) => (AlignmentCloudtoCADOrMeshSettings)GetCloudToCadBeh(a).Settings;

            private List<Toy> GetToysToBeDeleted(Alignment alignment, bool newValue)
            {
                // The new flag is written before the behavior is notified, so the setting changes
                // during Do even when the returned list is empty and nothing is deleted.
                GetSettings(alignment).MakeColoredCloud = newValue;
                var behavior = GetCloudToCadBeh(alignment);
                return behavior.OnCreateColoredCloudSettingChanged(alignment, false);
            }
        }
    }
}
