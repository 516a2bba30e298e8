/*
 * Moves the camera of one graphics pane so that the chosen toy view models fill the view. The
 * camera keeps its current X and Y axes, and the change is animated with a cubic ease-in.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Localization;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.GraphicsPanes;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Animates the camera to a fit position
    /// </summary>
    public class GraphicsFitCommand : CommandBase
    {
		/// <summary>
		/// This is the full transition length; Do passes only half of it, 0.25.
		/// </summary>
		private const double TransitionTime = .5;

		public GraphicsFitCommand(IFacade facade) : base(facade)
        {
        }

		public List<IToyViewModel> ToyVmsToFit { get; set; }

		public IGraphicsPane PaneToFit { get; set; }


		public override string Description
        {
	        // A null list is described as fitting all, and any non-null list as fitting the
	        // selection.
	        get => ToyVmsToFit == null ? Strings.Fit_All : Strings.Fit_Selected;
            set { }
        }

        /// <summary>
        /// This getter-only property has no initializer, so it stays false and the camera move is
        /// never undoable.
        /// </summary>
        protected override bool Undoable { get; }

        public override async Task Do()
        { 
            // An explicitly set pane wins; otherwise the main graphics pane is used.
            var autoscalePane = PaneToFit ?? Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane;
            var currentTransform = autoscalePane.GetCameraState().GetCameraTransform();
            var camXAxis = currentTransform.GetXAxis();
            var camYAxis = currentTransform.GetYAxis();
            // The current X and Y axes are passed in so that the autoscaled camera keeps the same
            // orientation.
            var cscam = autoscalePane.GetAutoscaledCamera(camXAxis, camYAxis, ToyVmsToFit, null, 0.3);
			autoscalePane.SetCameraState(cscam, TransitionTime / 2, AnimationFunction.EaseInCubic, true);
        }
    }
}
