/*
 * A menu action that fits the camera to all visible graphics. It passes fitAll = true to the
 * shared base class and uses either the given pane or a default pane.
 */
using GARSALIA.GraphicsPanes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Custom user action to fit all visible graphics
    /// </summary>
    public class GraphicsFitAllUserAction : GraphicsFitUserActionBase
    {
	    public override int Priority { get; } = 231;

		public GraphicsFitAllUserAction(IFacade facade, IGraphicsPane paneToFit = null)
			: base(facade, true, paneToFit)
        {
        }

        public override string MenuTitle => Strings.Fit_All;

        public override string IconResource => "FitAllIcon";

        /// <summary>
        /// Shift+F goes with the plain F gesture of the fit-selected action.
        /// </summary>
        public override string InputGestureText => "Shift+F";

    }
}
