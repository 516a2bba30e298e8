namespace UI.Interfaces
{
	/// <summary>
	/// An enum of the events that we define for the Application Process in Prism.
	/// </summary>
	public enum AppProjectEvent
	{
		/// <summary>
		/// Event keys used with IAppProjectNotify to register and fire.
		/// </summary>
		ApplicationReady,
        RequestApplicationClose,
        Dispose,
		DidGenerateFacade,
		FacadeWillDie,
		PostApplicationReady,
		StartupHasCompleted,
		ProjectSavedToFile
	}
}
