/*
 * Finishes the pane's current polygon selection through its graphics provider, passing the
 * selection method stored in SelMethod, which must be set before processing; no scene update is
 * requested.
 */
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
	internal class CompleteCurrentPolySelectRequest : ActionRequest
	{
		#region Public properties 

		public GraphicalSelectionMethod SelMethod { get; set; }

		#endregion


		#region Constructors and setup/disposal

		public CompleteCurrentPolySelectRequest(GraphicsPane p)
			: base(p)
		{
			this.RequiresSceneUpdate = false;
		}

		#endregion


		#region Public methods

		public override void ProcessRequest()
		{
			this.Pane.GraphicsProvider.CompleteCurrentPolySelect(this.SelMethod);
		}

		#endregion
	}
}
