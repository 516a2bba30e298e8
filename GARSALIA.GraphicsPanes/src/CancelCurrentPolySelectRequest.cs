/*
 * Cancels the graphics provider's current polygon selection when processed, without marking a
 * scene update as needed.
 */
namespace GARSALIA.GraphicsPanes
{
	internal class CancelCurrentPolySelectRequest : ActionRequest
	{
		public CancelCurrentPolySelectRequest(GraphicsPane p)
			: base(p)
		{
			this.RequiresSceneUpdate = false;
		}

		public override void ProcessRequest()
		{
			this.Pane.GraphicsProvider.CancelCurrentPolySelect();
		}
	}
}
