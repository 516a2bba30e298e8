/*
 * Carries one mouse event, its modifier keys, location and action, and hands all four unchanged to
 * the pane's graphics provider when processed. The event arguments and location are untyped
 * objects that stay null unless set.
 */
using System;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
	internal class MouseEventFromProviderRequest : ActionRequest
	{
		#region Private fields

		#endregion

		#region Public properties

		public Object EventArgs { get; set; } = null;
		public ModifierKeysType ModifierKeys { get; set; }
		public Object EventLoc { get; set; } = null;
		public MouseEventActionType EventAction { get; set; }

		#endregion


		#region Constructors and setup/disposal

		public MouseEventFromProviderRequest(GraphicsPane p)
			: base(p)
		{
		}

		#endregion


		#region Public methods

		public override void ProcessRequest()
		{
			Pane.GraphicsProvider.HandleMouseEvent(EventArgs, ModifierKeys, EventLoc, EventAction);
		}

		#endregion
	}
}
