/*
 * When processed, has the pane's graphics provider run mouse-over selection at the current mouse
 * position, with no scene update required.
 */
namespace GARSALIA.GraphicsPanes
{
	internal class DoMouseOverSelectionAtCurrentMousePosRequest : ActionRequest
	{
		#region Constructors and setup/disposal

		public DoMouseOverSelectionAtCurrentMousePosRequest(GraphicsPane p)
			: base(p)
		{
			this.RequiresSceneUpdate = false;
		}

		#endregion


		#region Public methods

		public override void ProcessRequest()
		{
			this.Pane.GraphicsProvider.DoMouseOverSelectionAtCurrentMousePos();
		}

		#endregion
	}
}
