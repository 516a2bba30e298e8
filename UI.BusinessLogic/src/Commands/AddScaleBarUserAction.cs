/*
 * Menu action that runs AddScaleBarCommand and subscribes to instrument existence in the facade.
 * Holding Shift passes the current cubby selection as the scale bar's inputs. Otherwise the inputs
 * stay null and the command copies nothing.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class AddScaleBarUserAction : SubscribingUserAction
    {
        protected override Subscriptions Subscription => Subscriptions.InstrumentExistenceInFacade;

        protected override async Task OnExecute()
        {
            // In unit tests the IoC keyboard lookup is skipped, so a test run always passes null
            // inputs.
            List<Cubby> inputs = null;
            //If they have one or more cubbies selected and shift is pressed add them as the inputs
            if (!Globals.InUnitTest && IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Shift))
                inputs = Facade.SelectionManager.SelectedCubbies;

            await new AddScaleBarCommand(Facade, inputs).Run();
        }

        public override string MenuTitle => Strings.Add_Scale_Bar;
        public override string IconResource => "ScaleBarIcon";
        public override string Tooltip => Strings.Add_Scale_Bar_Tooltip;
    }
}
