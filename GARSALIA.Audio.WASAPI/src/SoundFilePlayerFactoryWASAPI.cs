using GARSALIA.Audio;

namespace GARSALIA.Audio.WASAPI
{
	/// <summary>
	/// A factory class that initializes an WASAPI sound file player.
	/// </summary>
	public static class SoundFilePlayerFactoryWASAPI
	{
		#region Private Fields

		/// <summary>
		/// The WASAPI sound file player.
		/// </summary>
		private static readonly ISoundFilePlayer _instance;

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns an instance of the <see cref="ISoundFilePlayer"/>.
		/// </summary>
		/// <returns>The instance of the sound file player.</returns>
		public static ISoundFilePlayer GetInstance()
		{
			// Every caller gets the same object, so disposing it affects all callers.
			return _instance;
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes the <see cref="SoundFilePlayerFactoryWASAPI"/> class.
		/// </summary>
		static SoundFilePlayerFactoryWASAPI()
		{
			// The player, and so its native handle, is created once, the first time this class is
			// used.
			_instance = new SoundFilePlayerWASAPI();
		}

		#endregion
	}
}
