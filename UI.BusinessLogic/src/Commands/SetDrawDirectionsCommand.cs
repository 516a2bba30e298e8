/*
 * A command that shows or hides normals on one graphics pane view model and cannot be undone. It
 * reports through LastResult when the pane already had the requested state.
 */
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawDirectionsCommand : CommandBase
    {
        private readonly bool _newState;
        private readonly IGraphicsPaneViewModel _paneVm;

        public SetDrawDirectionsCommand(IFacade facade, bool newState, IGraphicsPaneViewModel paneVm):base(facade)
        {
			_newState = newState;
	        _paneVm = paneVm;
        }
#pragma warning disable 1998
        public override async System.Threading.Tasks.Task Do()
        {
            // If the pane already matches, nothing is set and LastResult becomes false; otherwise
            // LastResult keeps the value the base class gave it.
            if (!SetDrawNormals(_newState))
            {
                LastResult = false;
            }
        }
#pragma warning restore 1998
        protected override bool Undoable => false;

        public override string Description
        {
	        // The description follows the requested state: false gives the hide text and true the
	        // show text.
	        get => !_newState ? Strings.HideNormalsText : Strings.ShowNormalsText;
	        set { }
        }

		private bool SetDrawNormals(bool newState)
        {
            // Returns false for a request that changes nothing, so Do can mark it as a no-op.
            if (newState == _paneVm.DrawNormals)
            {
                return false;
            }

            _paneVm.DrawNormals = newState;
            return true;
        }
    }
}
