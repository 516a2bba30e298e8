using GARSALIA.Audio;

namespace GARSALIA.Audio.WASAPI
{
	/// <summary>
	/// A factory class that initializes an WASAPI tone generator.
	/// </summary>
	public static class ToneGeneratorFactoryWASAPI
	{
		#region Private Fields

		/// <summary>
		/// The WASAPI tone generator.
		/// </summary>
		private static readonly IToneGenerator _instance;

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns an instance of the <see cref="IToneGenerator"/>.
		/// </summary>
		/// <returns>The instance of the tone generator.</returns>
		public static IToneGenerator GetInstance()
		{
			// Every caller shares one generator, so tone sequences and continuous tones from
			// different callers play through the same output.
			return _instance;
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes the <see cref="ToneGeneratorFactoryWASAPI"/> class.
		/// </summary>
		static ToneGeneratorFactoryWASAPI()
		{
			// The generator is created once, the first time this class is used.
			_instance = new ToneGeneratorWASAPI();
		}

		#endregion
	}
}
