/*
 * A generic step that stores a picked toy of type T in a ToyHolder instead of running a command,
 * so anyone holding the same ToyHolder can read the toy afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
    public class SelectToyStep<T> : SelectionStep where T : Toy
    {
        private readonly ToyHolder<T> _holder;

        public SelectToyStep(ToyHolder<T> holder, string promptText) : base(()=> promptText)
        {
            _holder = holder;
        }
        protected override IPromptStep OnMakeCopy()
        {
            // PromptText is read now and fixed as a string in the copy's prompt lambda.
            return new SelectToyStep<T>(_holder,PromptText);
        }
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        
        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            return toyVmCandidate.GetToy() is T;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // IsSelectable admits only T, so the as cast yields the toy rather than null. A
            // repeated pick overwrites the earlier value.
            _holder.Toy = ((IToyViewModel) selectedObjects[0]).GetToy() as T;
            return null;
        }
    }
}
