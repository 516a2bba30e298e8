/*
 * Lets the user pick an instrument and run a caller-supplied command with it. The forceSelection
 * flag chooses both the prompt text and what confirming with no selection does. Selection
 * filtering and running the command on a pick come from SelectInstrumentStepBase.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// Overrides the base behaviour for Enter with nothing selected, so that an optional pick can
    /// run the command with no instrument.
    /// </summary>
    public class SelectInstrumentCustomCommandStep : SelectInstrumentStepBase
    {
        private readonly bool _forceSelection;

        /// <summary>
        /// forceSelection defaults to true. The lambda captures it, so the prompt wording stays
        /// fixed for this step and tells the user whether Enter means "none".
        /// </summary>
        public SelectInstrumentCustomCommandStep(Func<Instrument, ICommandBase> getCommandFromSelectedObjects, Func<Toy, bool> optionalSelectableFilter = null, bool forceSelection = true) : base(() => forceSelection ? Strings.Choose_an_instrument_ : Strings.Choose_an_instrument__Enter_for_None_, optionalSelectableFilter)
        {
            _forceSelection = forceSelection;
            GetCommandFromSelectedObjects = getCommandFromSelectedObjects;
        }
        /// <summary>
        /// Assigned once in the constructor. The base OnSelected calls it with the picked
        /// instrument.
        /// </summary>
        public override Func<Instrument, ICommandBase> GetCommandFromSelectedObjects { get; }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // When selection is optional, Enter runs the command with a null instrument, so the
            // command must accept null. When selection is forced, nothing runs and the prompt repeats.
            if (!_forceSelection)
                await GetCommandFromSelectedObjects(null).Run();
            return _forceSelection ? MakeCopy().Yield() : null;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // Passes the filter and flag along too, so the copy prompts, filters and handles Enter
            // identically.
            return new SelectInstrumentCustomCommandStep(GetCommandFromSelectedObjects, _optionalSelectableFilter, _forceSelection);
        }
    }
}
