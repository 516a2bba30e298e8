/*
 * Adds an alignment for an instrument using the given behavior and files it in the named
 * alignments group, as an undoable and repeatable command. Do snapshots the instrument transform
 * and adds the alignment, plus a frame construction for frame-to-frame behavior. It then groups
 * the alignment through a nested command and activates it when it is the instrument's first. Undo
 * reverses the added items and, if the instrument is left with no alignments, moves it back to the
 * snapshot transform.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using IFacade = UI.Interfaces.Data.IFacade;
using GARSALIA.Logging;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddAlignmentCommand : CommandWithToyResult<Alignment>, IRepeatableCommand
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(AddAlignmentCommand));
        public AddAlignmentCommand(IFacade facade, Instrument instrument, AlignmentBehavior alignBehavior) : base(facade)
        {
            AlignInstrument = instrument;
            AlignmentBehavior = alignBehavior;
        }
        public Instrument AlignInstrument { get; }
        public Alignment AlignmentToy { get; private set; }
        public AlignmentBehavior AlignmentBehavior { get; }
        public override string Description
        {
            get => string.Format(Strings.Add__0_, AlignmentBehavior.DescriptiveName);
            set { }
        }
        public override async Task Do()
        {
            // Without a behavior there is nothing to add; LastResult is set false and nothing is
            // recorded.
            if (AlignmentBehavior == null)
            {
                LastResult = false;
                return;
            }

            // Stays null when there is no instrument, which also turns off the transform restore
            // in Undo.
            _instrumentTransformBeforeAlignmentAdded = AlignInstrument?.InstTrans.MakeCopy();

            bool instrumentHadNoAlignments = AlignInstrument != null && !Facade.Building.GetAlignmentsForInstrument(AlignInstrument).Any();
            Cubby alignment = AddNewAlignment();
            AlignmentToy = alignment?.GetToy() as Alignment;

            _getOrAddGroupCmd = null;

            // Reuses or creates the alignments group under the root and places the new alignment
            // in it; the command is kept for AlignmentNode.
            _getOrAddGroupCmd = new GetOrAddNamedGroupCommand(Facade, Facade.Building.Root, GroupNodeName.AlignmentsNode, alignment);
            await DoNestedCommand(_getOrAddGroupCmd);

            // The instrument's alignments were counted before the new alignment was added, so this
            // is true only when the new alignment is the instrument's first.
            if (instrumentHadNoAlignments)
            {
                //We didn't toggle active on the alignment if that instrument was already aligned by another
                await DoNestedCommand(new SetAlignmentActiveCommand(Facade, AlignmentToy, true));
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// Prefers the group command's result node, falling back to the first cubby it created when
        /// that can be read as a Node.
        /// </summary>
        public Node AlignmentNode => _getOrAddGroupCmd.ResultNode ?? _getOrAddGroupCmd?.FirstNewCubbyCreated?.GetToy() as Node;

        public override async Task Undo()
        {
            await base.Undo();

            // Restores the transform only when undo leaves the instrument with no alignments, so
            // undoing one of several alignments keeps the current placement.
            if (_instrumentTransformBeforeAlignmentAdded != null && !Building.GetAlignmentsForInstrument(AlignInstrument).Any())//if no alignments on that instrument
            {
                logger.Debug("Restoring instrument transform to transform before alignment was added.");
                Building.MoveInstrument(AlignInstrument, _instrumentTransformBeforeAlignmentAdded);
            }

            RequestDirtSweep();
        }

        private Cubby AddNewAlignment()
        {

            var alignmentType = AlignmentBehavior.GetType().Name;

            // The analytics key is built from the behavior's runtime type name; a null Analytics
            // gives a null key.
            var analyticsKey = Analytics?.GetAlignmentAnalyticsKey(alignmentType);
            SignalAnalytics(analyticsKey);

            AlignmentBehavior.Settings.SetTolerance(OverwriteSettingsProfile<ApplicationSettings>.Instance.AlignmentTolerance); //set the current tolerance

            Cubby alignment = Building.AddAlignment(Facade.Building.Root, AlignmentBehavior.DescriptiveName + "1", AlignInstrument, AlignmentBehavior);
            AddToUndo(alignment);

            var alignmentToy = (Alignment)alignment.GetToy();

            if (AlignmentBehavior is AlignmentFrameToFrame)
            {
                // Frame-to-frame alignments get a frame construction inside their actual input
                // bucket, registered for undo along with the alignment.
                var childWizard = Building.AddConstruction(alignmentToy.GetActualInputBucket(true), GARSALIA.Data.Metrology.Strings.Frame, new FrameWizardBehavior());
                AddToUndo(childWizard);
            }

            return alignment;
        }

        private NScalingTransform _instrumentTransformBeforeAlignmentAdded;
        private GetOrAddNamedGroupCommand _getOrAddGroupCmd;
    }
}
