/*
 * Non-undoable command that sets a graphics pane's auto-arrange callouts flag and then resets the
 * pane's layout. Its description is derived from the requested state.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ToggleCalloutAutoArrangeCommand : CommandBase
    {
        private readonly bool _newState;
        private readonly IGraphicsPaneViewModel _paneVm;


        public ToggleCalloutAutoArrangeCommand(IFacade facade, bool newState, IGraphicsPaneViewModel paneVm) : base(facade)
        {
            _newState = newState;
            _paneVm = paneVm;
        }

        public override string Description
        {
            get => !_newState ? Strings.DisableAutoArrangeCallouts : Strings.EnableAutoArrangeCallouts;
            // Assignments are ignored, so the description always matches the state.
            set { }
        }

        protected override bool Undoable => false;

        public override async Task Do()
        {
            // The flag is written before the layout reset is requested.
            _paneVm.AutoArrangeCallouts = _newState;
            _paneVm.ResetLayoutWrapper();
        }
    }
}
