/*
 * Carries a new window width and height, both 0 until set, and passes them to the pane's graphics
 * provider when processed; the request is flagged as requiring a scene update.
 */
namespace GARSALIA.GraphicsPanes
{
	internal class WindowSizeChangedFromProviderRequest : ActionRequest
	{
		#region Public properties

		public uint NewWidth { get; set; } = 0;
		public uint NewHeight { get; set; } = 0;

		#endregion


		#region Constructors and setup/disposal

		public WindowSizeChangedFromProviderRequest(GraphicsPane p)
			: base(p)
		{
			RequiresSceneUpdate = true;
		}

		#endregion


		#region Public methods

		public override void ProcessRequest()
		{
			Pane.GraphicsProvider.UpdateForWindowSizeChanged(NewWidth, NewHeight);
		}

		#endregion
	}
}
