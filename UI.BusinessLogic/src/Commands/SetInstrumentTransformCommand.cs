using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{

    public class SetInstrumentTransformCommand : CommandBase
    {

        public override string Description { get; set; } = Strings.SetInstrumentPosition;

        /// <summary>
        /// Each instrument maps to the transform it will receive next; every swap replaces the
        /// entry with the transform it had, so the same entry serves Do, Undo and Redo.
        /// </summary>
        private readonly Dictionary<Instrument, NTransform> _instrumentTransformLookup = new Dictionary<Instrument, NTransform>();


        // store these commands so we can restore them in undo/redo
        private readonly List<SetAlignmentActiveCommand> _alignmentDeactivationCommands = new List<SetAlignmentActiveCommand>();

        /// <summary>
        /// Every instrument gets the same target transform, with scale stripped off.
        /// </summary>
        public SetInstrumentTransformCommand(IFacade facade, IEnumerable<Instrument> instruments, NTransform newTransform) : base(facade)
        {
            // never allow to have an instrument matched with anything other than a non-scaling transform
            NTransform nonScaledXform = newTransform.ToScalingTransform().ToNonScalingTransform();
            foreach (Instrument ins in instruments)
                _instrumentTransformLookup.Add(ins, nonScaledXform);
        }

        public override async Task Do()
        {
            // An empty instrument list fails the command instead of recording a no-op.
            if (!_instrumentTransformLookup.Any())
                throw new CommandFailureException(Strings.Command_Failure);

            await SwapTransformWhilePreservingScale(true);

            if (_alignmentDeactivationCommands.Any()) 
            {
                string title = Strings.AlignmentsDeactivated,
                    message = Strings.MovingInstsCausedAlignmentsToDeactivate + System.Environment.NewLine;
                StringBuilder builder = new StringBuilder(message);
                foreach (var deactivatedAlign in _alignmentDeactivationCommands)
                {
                    builder.Append(deactivatedAlign.Alignment.Name);
                    builder.Append(", ");
                }
                // The loop always appends at least one name here, so the trailing two characters
                // are always the last separator.
                builder.Remove(builder.Length - 2, 2); //remove the final ", " sequence
                var package = new ExclamationShowToastPayload(builder.ToString())
                {
                    ToastTitle = title
                };
                GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(package);
            }
        }

        public override async Task Undo()
        {
            // Nested alignment commands are undone in reverse order of creation; the list is
            // flipped in place, so Redo flips it back.
            _alignmentDeactivationCommands.Reverse();
            foreach (var alignCmd in _alignmentDeactivationCommands)
                await alignCmd.Undo();            
            await SwapTransformWhilePreservingScale(false);
        }

        public override async Task Redo()
        {
            _alignmentDeactivationCommands.Reverse();
            foreach (var alignCmd in _alignmentDeactivationCommands)
                await alignCmd.Redo();
            await SwapTransformWhilePreservingScale(false);
        }

        // when you swap instrument transforms, it's possible that it's total scale is changed. Toys save their own scale in their .scale property
        //  and allow the SdkInsts to maintain "non-scaling" transforms. so we must apply the instrument's total instrument scale to each instrument
        //  in tandem with swapping their transform
        private async Task SwapTransformWhilePreservingScale(bool executingDo)
        {
            // Keys are copied to a list because the loop writes to the dictionary while iterating.
            foreach (Instrument inst in _instrumentTransformLookup.Keys.ToList())
            {
                // temporarily store this value
                NTransform otherNonScaledXform = _instrumentTransformLookup[inst];

                // set the "other" instrument transform (instrument must already be at newTransform from undo/redo stack perspective)
                _instrumentTransformLookup[inst] = inst.InstTrans.ToNonScalingTransform();

                // Alignments are deactivated only on the first Do; Undo and Redo replay the
                // recorded commands instead of creating new ones.
                if (executingDo)
                {
                    List<Alignment> alignments = Building.GetAlignmentsForInstrument(inst, true);
                    foreach (Alignment align in alignments)
                    {
                        // if the transform changes, then the alignment no longer has a valid instrument transform
                        SetAlignmentActiveCommand cmd = new SetAlignmentActiveCommand(Facade, align, false);
                        await DoNestedCommand(cmd);
                        _alignmentDeactivationCommands.Add(cmd);
                    }
                }

                // apply the scale of the "other" transform to the inst transform
                NScalingTransform newXform = otherNonScaledXform.ToScalingTransform();
                // The instrument's overall scale is reapplied because the stored transforms are
                // non-scaling.
                newXform.PostMultiplyScale(inst.GetOverallInstrumentScale());
                inst.InstTrans = newXform;

                PostChangesToToy(inst);
            }


            RequestDirtSweep();
        }
    }
}
