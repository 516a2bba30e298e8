/*
 * Picks the instrument for the alignment held by an AlignmentHolder by running
 * SetInstrumentForAlignmentCommand. When the step begins, it lists instruments under the building
 * root that pass the optional filter. If exactly one qualifies, it applies that instrument and
 * completes without asking the user. Otherwise the user picks as usual.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectInstrumentForAlignmentStep : SelectInstrumentStepBase
    {
        private readonly AlignmentHolder _alignmentHolder;

        public SelectInstrumentForAlignmentStep(AlignmentHolder alignmentHolder, Func<Toy, bool> optionalSelectableFilter = null) : base(() => Strings.Choose_an_instrument_, optionalSelectableFilter)
        {
            _alignmentHolder = alignmentHolder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectInstrumentForAlignmentStep(_alignmentHolder, _optionalSelectableFilter);
        }

        protected override async Task OnBegin()
        {
            // Collects instruments under the root, including those inside drilled containers. A
            // null filter lets every instrument count.
            var instruments = Facade.Building.Root.GetSpecificChildToysAndDrillContainers<Instrument>()
                .Where(i => _optionalSelectableFilter?.Invoke(i) ?? true).ToList();
            // Auto-selection happens only for exactly one candidate. With 3 instruments and a
            // filter passing 1, the step applies it; with 0 or 2 candidates the user is prompted.
            if (instruments.Count == 1)
            {
                // Runs through the same command as a manual pick, so the result is the same either
                // way.
                await GetCommandFromSelectedObjects(instruments[0]).Run();
                RequiresInput = false; // immediately call StepComplete
                await StepComplete(null);
            }
        }

        /// <summary>
        /// Each invocation reads _alignmentHolder.Alignment when the command is built, so a change
        /// to the holder's alignment before the pick is honoured.
        /// </summary>
        public override Func<Instrument, ICommandBase> GetCommandFromSelectedObjects => instrument =>
            new SetInstrumentForAlignmentCommand(Facade, _alignmentHolder.Alignment, instrument);
    }
}
