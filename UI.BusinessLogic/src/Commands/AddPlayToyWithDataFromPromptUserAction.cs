/*
 * Lets the user pick a TData toy in a prompt and then adds a new play toy of type T holding it to
 * the active play list. The select and create steps share one ToyHolder, so the pick feeds the
 * creation.
 */
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddPlayToyWithDataFromPromptUserAction<T, TData> : UserAction where T : PlayToyWithData<TData>, new() where TData : MetrologyBuildingToy
    {
        private readonly Func<string> _newPlayToyName;
        private readonly Func<string> _promptText;
        private readonly Func<string> _menuName;

        /// <summary>
        /// The text suppliers are stored, not invoked, so the prompt text and name are read when
        /// OnExecute runs and the title is read on each call.
        /// </summary>
        public AddPlayToyWithDataFromPromptUserAction(IFacade facade, Func<string> newPlayToyName, Func<string> promptText, Func<string>
            menuName = null) : base(facade)
        {
            _newPlayToyName = newPlayToyName;
            _menuName = menuName;
            _promptText = promptText;
        }

        protected override async Task OnExecute()
        {
            var toyHolder = new ToyHolder<TData>();
            var selectStep = new SelectToyStep<TData>(toyHolder, _promptText());
            var createStep = new CreatePlayToyWithDataStep<T, TData>(toyHolder, _newPlayToyName());
            // BeginPrompt is not awaited; OnExecute returns once the workflow starts, before the
            // user has picked anything.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, new List<IPromptStep> { selectStep, createStep }, () => string.Format(Strings.Add_0_Action, _newPlayToyName())));
            
        }

        protected override bool OnCanExecute()
        {
            return Facade.PlayToysManager.ActivePlayList != null;
        }

        public override string MenuTitle => _menuName?.Invoke() ?? string.Format(Strings.Add_0_Action, _newPlayToyName());

        public override int Priority => 951;
    }
}
