/*
 * Adds freeze/thaw play toys to the active play list, either for the current selection or through
 * a prompt. In selection mode, BuildCommand wraps one add command per selected toy in a single
 * MultiCommand, and OnExecute runs it. Otherwise, a two-step prompt lets the user pick one item
 * and then creates the play toy from it.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Play_Toys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddPlayFrozenStateUserAction : PlayToyUserActionBase
    {
        /// <summary>
        /// Optional supplier of the menu title; when null, MenuTitle falls back to the formatted
        /// add-freeze/thaw text.
        /// </summary>
        private readonly Func<string> _menuName;
        private readonly bool _fromSelection;

        public AddPlayFrozenStateUserAction(IFacade facade, Func<string> menuName = null, bool fromSelection = true) : base(facade)
        {
            _menuName = menuName;
            _fromSelection = fromSelection;
        }

        public override ICommandBase BuildCommand()
        {
            var contextToys = ContextToys;
            if (contextToys.Any())
            {
                // An empty selection, or one with any toy that is not IComputable, yields null,
                // and OnExecute then does nothing.
                if (contextToys.All(s => s is IComputable))
                {
                    var multiCommand = new MultiCommand(Facade, string.Format(Strings.Add_0_Action, Strings.Freeze_Thaw));
                    // firstOrDefault holds the whole cast sequence, so the loop adds one command
                    // per context toy; Cast throws if any of them is not a MetrologyBuildingToy.
                    var firstOrDefault = contextToys.Cast<MetrologyBuildingToy>();
                    foreach (var item in firstOrDefault)
                    {
                        // Every command inserts at the same IndexToAdd, in the play list that is
                        // active when BuildCommand runs.
                        multiCommand.Commands.Add(new AddPlayToyWithDataCommand<PlayFrozenState, MetrologyBuildingToy>(Facade, Strings.Freeze_Thaw, Facade.PlayToysManager.ActivePlayList, 
                            item, string.Format(Strings.Add_0_Action, Strings.Freeze_Thaw), IndexToAdd));
                    }
                    return multiCommand;
                }
            }
            return null;
        }

        protected override async Task OnExecute()
        {
            if (_fromSelection)
            {
                var cmd = BuildCommand();
                if (cmd != null)
                {
                    await cmd.Run();
                }
            }
            else
            {
                // Both steps share this holder: the select step stores the chosen item and the
                // create step reads it, so the select step must come first in the list.
                var toyHolder = new ToyHolder<MetrologyBuildingToy>();
                var selectStep = new SelectIFreezableStep(toyHolder, Strings.Select_the_item_to_freeze_or_thaw);
                var createStep = new CreatePlayToyWithDataStep<PlayFrozenState, MetrologyBuildingToy>(toyHolder, Strings.Freeze_Thaw);
                Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, new List<IPromptStep> { selectStep, createStep },
                    () => string.Format(Strings.Add_0_Action, Strings.Freeze_Thaw)));
            }
        }

        protected override bool OnCanExecute()
        {
            return Facade.PlayToysManager.ActivePlayList != null;
        }

        public override string MenuTitle => _menuName?.Invoke() ?? string.Format(Strings.Add_0_Action, Strings.Freeze_Thaw);

        public override int Priority => 999;
    }
}
