/*
 * Builds a series of toy copies in which each copy's transform is the previous copy's transform
 * multiplied by an offset. The copies are then added to the building, optionally inside a newly
 * created group. MakeOffsetCopies is static and only creates the toys; Do places them and records
 * each new cubby for undo.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class OffsetCopySettings
    {
        public int NumberOfCopies { get; set; }
        public NTransform StartingTransform { get; set; }
        public NTransform OffsetTransform { get; set; }
    }


    /// <summary>
    /// Takes a toy and makes a series of copies within a group.
    /// Each new toy appears to be in the same location as the original, but can be
    /// shifted with each subsequent copy.
    /// </summary>
    public class MakeOffsetCopiesCommand : CommandWithCubbyResultsBase
    {
        public Cubby DestinationParentCubby { get; }
        private readonly bool _treatToyAsFirstCopy;
        private readonly PhysicalToy _toyToCopy;
        private readonly OffsetCopySettings _offsetCopySettings;
        private readonly string _newgroupName;
        public override string Description { get; set; } = Strings.MakeOffsetCopies;
        public MakeOffsetCopiesCommand(IFacade facade, PhysicalToy toyToCopy, OffsetCopySettings copySettings, bool treatToyAsFirstCopy, string newgroupName, Cubby destinationCubby = null) : base(facade)
        {
            _toyToCopy = toyToCopy;
            _offsetCopySettings = copySettings;
            _treatToyAsFirstCopy = treatToyAsFirstCopy;
            _newgroupName = newgroupName;
            DestinationParentCubby = destinationCubby;
        }

        /// <summary>
        /// Worked example with NumberOfCopies 3: when the prototype counts as the first copy, the
        /// list is prototype, prototype×offset, prototype×offset×offset. Otherwise the prototype is
        /// left out, and the three copies carry one, two and three offsets.
        /// </summary>
        public static List<PhysicalToy> MakeOffsetCopies(PhysicalToy toyToCopy, OffsetCopySettings copySettings, bool prototypeIsTheFirstCopy)
        {
            var outputCopies = new List<PhysicalToy>(copySettings.NumberOfCopies);

            // Make a mutable copy of the input toy
            var prototype = toyToCopy.MakeCopy();
            // A WorldFrameToy prototype is replaced by a FrameToy built from it, so the copies are
            // made from that FrameToy.
            if (prototype is WorldFrameToy worldFrameToy)
                prototype = new FrameToy(worldFrameToy);

            if (prototypeIsTheFirstCopy)
                outputCopies.Add(prototype);

            var curOriginalCopy = prototype;

            for (var i = 0; i < (prototypeIsTheFirstCopy ? copySettings.NumberOfCopies - 1 : copySettings.NumberOfCopies); i++)
            {
                var curCopy = curOriginalCopy.MakeCopy();
                // Each copy starts from the previous copy, so the offset accumulates rather than
                // being applied once to the prototype.
                curCopy.Transform *= copySettings.OffsetTransform;
                outputCopies.Add(curCopy);
                curOriginalCopy = curCopy;
            }
            return outputCopies;
        }

        public async override Task Do()
        {
            var copies = MakeOffsetCopies(_toyToCopy, _offsetCopySettings, _treatToyAsFirstCopy);

            var parent = DestinationParentCubby ?? this.Facade.Building.Root;

            Cubby firstNewCubby;
            // A null group name places the copies directly under the parent. Otherwise they go
            // into a new group that is created as a nested command.
            if (_newgroupName != null)
            {
                var createGroupCmd = new CreateGroupCommand(this.Facade, parent, null, -1, _newgroupName);
                await DoNestedCommand(createGroupCmd);
                firstNewCubby = createGroupCmd.FirstNewCubbyCreated;
            }
            else
            {
                firstNewCubby = parent;
            }
            // Reading copies[0] requires at least one copy in the list.
            string name = copies[0].Name + " 1";

            for (int i = 0; i < _offsetCopySettings.NumberOfCopies; i++)
            {
                var cubby = this.Facade.Building.AddToy(firstNewCubby, name, copies[i]);
                AddToUndo(cubby);
            }

            // Notifies the parent of the change once, after all copies are added.
            parent.OnThingChangedAutoCancel();
            RequestDirtSweep();
        }
    }
}
