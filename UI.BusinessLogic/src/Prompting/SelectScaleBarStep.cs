/*
 * Prompts for a scale bar tied to one given instrument and applies it with ApplyScaleBarCommand.
 * Only scale bars whose sole input instrument is that instrument can be picked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class SelectScaleBarStep : SelectionStep
    {
        private readonly Instrument _instrument;

        public SelectScaleBarStep(Func<string> promptText, Instrument instrument) : base(promptText)
        {
            _instrument = instrument;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy reuses the base class's prompt-text delegate and the same instrument.
            return new SelectScaleBarStep(_promptText, _instrument);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            if (toyVmCandidate.GetToy() is ScaleBarToy scaleBar)
            {
                // A scale bar fed by any other instrument is rejected.
                if (scaleBar.SoleInputInstrument == _instrument)
                    return true;
            }
            return false;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var toy = (ScaleBarToy)((IToyViewModel) selectedObjects[0]).GetToy();
            // The command takes a list, so the single picked toy is wrapped with YieldList.
            var command = new ApplyScaleBarCommand(Facade, toy.YieldList());
            await command.Run();
            return null;
        }
    }
}
