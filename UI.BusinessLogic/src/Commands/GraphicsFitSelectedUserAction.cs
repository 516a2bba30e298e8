/*
 * A menu action that fits the camera to the current selection. It passes fitAll = false to the
 * shared base class.
 */
using UI.Interfaces.Managers;
using GARSALIA.GraphicsPanes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Custom user action to fit the selected graphics
    /// </summary>
    public class GraphicsFitSelectedUserAction : GraphicsFitUserActionBase
    {
	    /// <summary>
	    /// Priority 230 is one below the fit-all action's 231.
	    /// </summary>
	    public override int Priority { get; } = 230;

		public GraphicsFitSelectedUserAction(IFacade facade, IGraphicsPane paneToFit = null)
			: base(facade, false, paneToFit)
        {
        }

        public override string MenuTitle => Strings.Frame_in_View;

		public override string IconResource => "FitSelectedIcon";

		public override string InputGestureText => "F";

	}
}
