/*
 * Picks an instrument and stores it in a caller-owned ToyHolder<Instrument>. When the step begins,
 * if exactly one instrument under the building root passes the optional filter, it is stored and
 * the step completes without input. A manual pick instead stores the instrument through
 * SetPropertyOrFieldCommand.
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
    public class SelectInstrumentStep : SelectInstrumentStepBase
    {
        private readonly ToyHolder<Instrument> _instrumentHolder;

        public SelectInstrumentStep(ToyHolder<Instrument> instrumentHolder, Func<Toy, bool> optionalSelectableFilter = null) : base(() => Strings.Choose_an_instrument_, optionalSelectableFilter)
        {
            _instrumentHolder = instrumentHolder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectInstrumentStep(_instrumentHolder, _optionalSelectableFilter);
        }

        protected override async Task OnBegin()
        {
            // Includes instruments inside drilled containers. A null filter accepts every
            // instrument.
            var instruments = Facade.Building.Root.GetSpecificChildToysAndDrillContainers<Instrument>()
                .Where(i => _optionalSelectableFilter?.Invoke(i) ?? true).ToList();
            if (instruments.Count == 1)
            {
                // Here the holder is written directly, not through the command that a manual pick
                // uses.
                _instrumentHolder.Toy = instruments[0];
                RequiresInput = false; // immediately call StepComplete
                await StepComplete(null);
            }
        }

        /// <summary>
        /// Sets the holder's Toy property by name; nameof yields "Toy". The value is written
        /// through the command instead of by direct assignment.
        /// </summary>
        public override Func<Instrument, ICommandBase> GetCommandFromSelectedObjects => instrument => new SetPropertyOrFieldCommand(Facade, _instrumentHolder, nameof(_instrumentHolder.Toy), instrument);
    }
}
