/*
 * Checkable menu action that toggles auto-arrange callouts on one graphics pane. Its checked state
 * reads the pane's current flag, and each run issues a command carrying the opposite value.
 */
using System;
using System.Threading.Tasks;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ToggleCalloutAutoArrangeUserAction : CheckableUserAction
    {
        private readonly IGraphicsPaneViewModel _paneVm;

        public ToggleCalloutAutoArrangeUserAction(IFacade facade, IGraphicsPaneViewModel paneVm) : base(facade)
        {
            // With a null pane, the main graphics pane is used; the choice is fixed at
            // construction.
            _paneVm = paneVm ?? Facade.MainGraphicsViewModel.GraphicsPaneViewModel;
        }

        protected override async Task OnExecute()
        {
            var cmd = new ToggleCalloutAutoArrangeCommand(Facade, !_paneVm.AutoArrangeCallouts, _paneVm);
            await cmd.Run();
        }

        public override bool IsChecked => _paneVm.AutoArrangeCallouts;
        public override string MenuTitle => Strings.Auto_Arrange_Callouts;
        public override int Priority => 999;
    }
}
