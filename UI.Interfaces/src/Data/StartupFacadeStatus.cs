namespace UI.Interfaces.Data;

/// <summary>
/// A class that holds information on the specifics of getting a facade up and running during the startup
/// of the application.
/// </summary>
public class StartupFacadeStatus
{
	/// <summary>
	/// Captures, at startup, whether the facade was expected from a file, plus any load result. The
	/// result may be null.
	/// </summary>
	public StartupFacadeStatus(bool startFromFile, LoadFileResult loadResult = null)
	{
		StartFromFile = startFromFile;
		LoadResult = loadResult;
	}

	/// <summary>
	/// Gets a value indicating whether the startup facade was supposed to be from a file or not...
	/// i.e, the raltatia needs to be built from devices, and the user needs to "start" the system.
	/// </summary>
	public bool StartFromFile { get; }

	/// <summary>
	/// Gets the LoadResult (if any) we saw when we started up.
	/// </summary>
	public LoadFileResult LoadResult { get; }
}
