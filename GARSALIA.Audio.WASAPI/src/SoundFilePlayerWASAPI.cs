using System.Composition;
using System.Runtime.InteropServices;
using GARSALIA.Audio;

namespace GARSALIA.Audio.WASAPI
{
	/// <summary>
	/// Sound file player based on GARSALIA.Audio.WASAPIProvider.dll.
	/// </summary>
	[Export("WASAPI", typeof(ISoundFilePlayer))]
	[Shared]
	internal class SoundFilePlayerWASAPI : ISoundFilePlayer
	{
		#region Public Methods

		/// <summary>
		/// Plays a sound file.
		/// </summary>
		/// <param name="soundFile">The name of the sound file. This name should be included in the assembly's embedded SoundFiles resource.</param>
		/// <param name="volume">The volume for the sound playback, from 0 to 1.</param>
		public void PlaySoundFile(string soundFile, double volume)
		{
			// A zero handle means the native player could not be created, so playback is silently
			// skipped and nothing is read from the resources.
			if (_soundFilePlayerInstance == System.IntPtr.Zero)
			{
				return;
			}

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// The resource name is built as "<assembly name>.SoundFiles.<soundFile>.wav", so the
			// caller passes the bare name without folder or extension. An unknown name yields a
			// null stream and the call does nothing.
			System.IO.Stream soundFileStream = assembly?.GetManifestResourceStream(assembly.GetName().Name + ".SoundFiles." + soundFile + ".wav");
			if (soundFileStream != null)
			{
				// The native player takes a file path rather than a stream, so the embedded sound
				// is first copied to a uniquely named temporary file.
				string soundFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString() + ".wav");
				using (System.IO.FileStream f = System.IO.File.Create(soundFilePath))
				{
					soundFileStream.CopyTo(f);
					f.Flush();
					// The file must be fully written and closed before the native call opens it by
					// path.
					f.Close();
				}

				// The temporary file is deleted right after this call returns, so the native
				// player has to be finished with the file by then.
				PInvoke.SoundFilePlayer_PlaySoundFile(_soundFilePlayerInstance, soundFilePath);

				// If the native call throws, this line is skipped and the temporary file stays on
				// disk.
				System.IO.File.Delete(soundFilePath);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Global class to expose P/Invoke declarations.
		/// </summary>
		private static class PInvoke
		{
			#region Private Constants

			/// <summary>
			/// The library name of the GARSALIA.Audio.WASAPIProvider.dll.
			/// </summary>
			private const string _providerDLLName = "GARSALIA.Audio.WASAPIProvider.dll";

			/// <summary>
			/// The calling convention of GARSALIA.Audio.WASAPIProvider.dll.
			/// </summary>
			private const CallingConvention _providerCallingConvention = CallingConvention.Cdecl;

			#endregion

			#region Public Methods

			/// <summary>
			/// Create an instance of SoundFilePlayer.
			/// </summary>
			/// <returns>The instance handle.</returns>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern System.IntPtr SoundFilePlayer_Create();

			/// <summary>
			/// Plays the give sound file using an instance of SoundFilePlayer.
			/// </summary>
			/// <param name="soundFilePlayerInstance">The handle to the instance of SoundFilePlayer to use.</param>
			/// <param name="soundFile">The name of the sound file.</param>
			[DllImport(_providerDLLName, CharSet = CharSet.Unicode, CallingConvention = _providerCallingConvention)]
			public static extern System.IntPtr SoundFilePlayer_PlaySoundFile(System.IntPtr soundFilePlayerInstance, string soundFile);

			/// <summary>
			/// Releases an instance of SoundFilePlayer.
			/// </summary>
			/// <param name="soundFilePlayerInstance">The handle to the instance of SoundFilePlayer to release.</param>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern void SoundFilePlayer_Release(System.IntPtr soundFilePlayerInstance);

			#endregion
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// The instance handle of the library.
		/// </summary>
		private System.IntPtr _soundFilePlayerInstance = System.IntPtr.Zero;

		/// <summary>
		/// Indicates whether this object has been disposed of.
		/// </summary>
		private bool _isDisposed = false;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SoundFilePlayerWASAPI"/> class.
		/// </summary>
		public SoundFilePlayerWASAPI()
		{
			_soundFilePlayerInstance = PInvoke.SoundFilePlayer_Create();
		}

		#endregion

		#region IDispose Implementation

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally releases the managed resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_isDisposed)
			{
				return;
			}

			// Dispose of any unmanaged resources here.
			if (_soundFilePlayerInstance != System.IntPtr.Zero)
			{
				// The handle is zeroed after release so that later calls take the early-return
				// path instead of using a released handle.
				PInvoke.SoundFilePlayer_Release(_soundFilePlayerInstance);
				_soundFilePlayerInstance = System.IntPtr.Zero;
			}

			// The flag is set even when the handle was already zero, so a second call does
			// nothing.
			_isDisposed = true;
		}

		#endregion
	}
}
