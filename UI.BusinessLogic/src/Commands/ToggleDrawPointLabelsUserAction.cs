/*
 * Menu action that flips whether a graphics pane draws point labels. It does this through the
 * non-undoable SetDrawPointLabelsCommand, passing the opposite of the pane's current value. The
 * command writes the new state only when it differs from the pane's value; otherwise it sets
 * LastResult to false.
 */
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Toggles whether the point group label is drawn on the main graphics pane or not
    /// </summary>
    public class ToggleDrawPointLabelsUserAction : UserAction
    {
        public ToggleDrawPointLabelsUserAction(IFacade facade, IGraphicsPaneViewModel paneVm)
            : base(facade)
        {
            _paneVm = paneVm;
        }

        protected override async Task OnExecute()
        {
            // The state is read at execution time, so each run flips whatever the pane shows at
            // that moment.
            var cmd = new SetDrawPointLabelsCommand(Facade, !_paneVm.DrawPointLabels, _paneVm);
            await cmd.Run();
        }

        public override string MenuTitle => Strings.DrawPointLabelsMenuText;

        public override string InputGestureText => Strings.Shift_L;

        public override int Priority { get; } = 230;

        private readonly IGraphicsPaneViewModel _paneVm;
    }

    /// <summary>
    /// A command to command point label display on an Graphics Pane
    /// </summary>
    public class SetDrawPointLabelsCommand : CommandBase
    {
        public SetDrawPointLabelsCommand(IFacade facade, bool newState, IGraphicsPaneViewModel paneVm) 
            : base(facade)
        {
            _newState = newState;
            _paneVm = paneVm;
        }

        protected override bool Undoable => false;

        public override string Description
        {
            // The description follows the target state, not the current one.
            get => 
                _newState ? Strings.ShowPointLabelsText : Strings.HidePointLabelsText;
            set { }
        }

        public override async Task Do()
        {
            // When the pane already has the requested state, nothing changes and LastResult
            // becomes false.
            if (!DrawPointLabels(_newState))
            {
                LastResult = false;
            }
        }

        private bool DrawPointLabels(bool newState)
        {
            // Returns false and writes nothing when the pane already matches, so an unchanged pane
            // is reported as no change.
            if (newState == _paneVm.DrawPointLabels)
            {
                return false;
            }
            _paneVm.DrawPointLabels = newState;
            return true;
        }

        private readonly bool _newState;
        private readonly IGraphicsPaneViewModel _paneVm;
    }
}
