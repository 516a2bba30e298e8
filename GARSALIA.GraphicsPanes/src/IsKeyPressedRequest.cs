/*
 * Asks the pane container whether Key is pressed, honouring Exclusive, and stores the answer in
 * Result; Key and Exclusive must be set before processing, and Result reads false until then.
 */
using System;
namespace GARSALIA.GraphicsPanes
{
	internal class IsKeyPressedRequest : FuncRequest
	{
		#region Public properties

		public IGraphicsPaneContainer PaneContainer { get; private set; } = null;
		public Object Key { get; set; } = null;
		public bool Exclusive { get; set; } = false;
		public bool Result { get; set; } = false;

		#endregion


		#region Constructors and setup/disposal

		public IsKeyPressedRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p)
		{
			this.PaneContainer = pc;
		}

		#endregion


		#region Public methods

		public override void ProcessRequest()
		{
			this.Result = PaneContainer.IsKeyPressed(Key, Exclusive);
		}

		#endregion
	}
}
