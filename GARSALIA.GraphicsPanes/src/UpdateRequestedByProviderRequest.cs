namespace GARSALIA.GraphicsPanes
{
	/// <summary>
	/// Carries no work of its own; it exists only so a scene update gets scheduled in queue order.
	/// </summary>
	internal class UpdateRequestedByProviderRequest : ActionRequest
	{
		#region Constructors and setup/disposal

		public UpdateRequestedByProviderRequest(GraphicsPane p)
			: base(p)
		{
			// This flag is the whole point of the request.
			RequiresSceneUpdate = true;
		}

		#endregion


		#region Public methods

		public override void ProcessRequest()
		{
			// The work done does need to be in this queue with all other work, so return
		}

		#endregion
	}
}
