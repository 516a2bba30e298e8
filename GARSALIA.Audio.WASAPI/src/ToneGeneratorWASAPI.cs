using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using GARSALIA.Audio;
using GARSALIA.Core;
using TaCo = System.Timers;

namespace GARSALIA.Audio.WASAPI
{
	/// <summary>
	/// Tone generator based on GARSALIA.Audio.WASAPIProvider.dll.
	/// </summary>
	[Export("WASAPI", typeof(IToneGenerator))]
	[Shared]
	internal class ToneGeneratorWASAPI : IToneGenerator
	{
		#region Private Fields

		/// <summary>
		/// The inverval in ms of the player stop timer.
		/// </summary>
		private readonly double PLAYER_STOP_TIMER_INTERVAL_MS = 1000;

		/// <summary>
		/// Indicates how to wait for n milliseconds.
		/// </summary>
		private ThreadSleeper _threadSleeper = new ThreadSleeper();

		/// <summary>
		/// The Player stop lock object (for non-blocking synchronization).
		/// </summary>
		private readonly object _playerStopLock = new object();

		/// <summary>
		/// Whether the player stop is pending.
		/// </summary>
		private bool _playerStopPending = false;

		/// <summary>
		/// The Player stop timer.
		/// </summary>
		private TaCo.Timer _playerStopTimer = null;

		/// <summary>
		/// The instance handle of the library.
		/// </summary>
		private System.IntPtr _toneGenInstance = System.IntPtr.Zero;

		/// <summary>
		/// Stores the frequency for the continuous tone.
		/// </summary>
		private double _continuousToneFrequency = 0;

		/// <summary>
		/// Stores the volume for the continuous tone.
		/// </summary>
		private double _continuousToneVolume = 0;

		/// <summary>
		/// Indicates whether this object has been disposed of.
		/// </summary>
		private bool _isDisposed = false;

		#endregion

		#region Public Methods

		/// <summary>
		/// Plays a sequence of tones.
		/// </summary>
		/// <param name="tones">The sequence of tones to play, in order.</param>
		/// <param name="portamentoTime">The time duration in ms over which the change should occur. This value should be between 0 and 500ms.</param>
		public void PlayTones(IEnumerable<ToneDefinition> tones, double portamentoTime)
		{
			// A zero handle means the native tone generator could not be created, so all tone
			// calls are no-ops.
			if (_toneGenInstance == System.IntPtr.Zero)
			{
				return;
			}

			if (!tones.HasElements())
			{
				return;
			}

			// A shutdown left pending by the previous sequence is cancelled so that the timer does
			// not stop the output while this sequence plays.
			lock (_playerStopLock)
			{
				// Make sure that the current pending playback shut down timer is cancelled if possible.
				_playerStopPending = false;
				// Clearing the pending flag also covers an Elapsed handler that is already waiting
				// on the lock: it sees false and does not stop the output.
				_playerStopTimer?.Stop();
			}

			int toneIndex = 0;
			foreach (ToneDefinition tone in tones)
			{
				// Only the first tone starts the output. Later tones change frequency and volume
				// on the running output instead of restarting it.
				if (toneIndex == 0)
				{
					PInvoke.ToneGen_Start(_toneGenInstance, tone.FrequencyHz, tone.Volume);
				}
				else
				{
					PInvoke.ToneGen_SetFrequency(_toneGenInstance, tone.FrequencyHz);
					PInvoke.ToneGen_SetVolume(_toneGenInstance, tone.Volume);
				}

				// The duration is rounded to whole milliseconds, for example 120.6 ms becomes 121
				// ms. This blocks the calling thread for the whole sequence.
				_threadSleeper.Sleep((int)System.Math.Round(tone.DurationMs));
				toneIndex++;
			}

			// Handles stopping of the player.
			PInvoke.ToneGen_SetVolume(_toneGenInstance, 0);
			lock (_playerStopLock)
			{
				// Initialize the playback shutdown timer if it is null
				if (_playerStopTimer == null)
				{
					// The timer is created once and reused. Because AutoReset is false it fires
					// only once per Start.
					_playerStopTimer = new TaCo.Timer();
					_playerStopTimer.AutoReset = false;
					_playerStopTimer.Interval = PLAYER_STOP_TIMER_INTERVAL_MS;
					_playerStopTimer.Elapsed += (sender, e) =>
					{
						lock (_playerStopLock)
						{
							// The flag is checked under the same lock as PlayTones, so a sequence
							// that began after the timer was armed cancels the stop.
							if (_playerStopPending)
							{
								PInvoke.ToneGen_Stop(_toneGenInstance);
								_playerStopPending = false;
							}
						}
					};
				}

				// Start the timer
				_playerStopPending = true;
				// Start restarts the countdown, so the output stops 1000 ms after the last
				// sequence ends, not after the first one.
				_playerStopTimer.Start();
			}
		}

		/// <summary>
		/// Sets the parameters for continuous tone playback.
		/// </summary>
		/// <param name="frequencyHz">The frequency of the wave tone to play in Hz.</param>
		/// <param name="volume">The volume for the tone playback, from 0 to 1.</param>
		/// <param name="portamentoTime">The time duration in ms over which the change should occur. This value should be between 0 and 500ms.</param>
		public void SetContinuousToneParameters(double frequencyHz, double volume, double portamentoTime)
		{
			// The values are stored even when the handle is zero or nothing is playing, so a later
			// StartContinuousTone uses them.
			_continuousToneFrequency = frequencyHz;
			_continuousToneVolume = volume;

			if (_toneGenInstance == System.IntPtr.Zero)
			{
				return;
			}

			// Only activate the tone change when the tone is playing.
			if (PInvoke.ToneGen_IsPlaying(_toneGenInstance))
			{
				PInvoke.ToneGen_SetFrequency(_toneGenInstance, _continuousToneFrequency);
				PInvoke.ToneGen_SetVolume(_toneGenInstance, _continuousToneVolume);
			}
		}

		/// <summary>
		/// Starts the continuous tone.
		/// </summary>
		public void StartContinuousTone()
		{
			if (_toneGenInstance == System.IntPtr.Zero)
			{
				return;
			}

			// A pending stop left by a finished sequence is cancelled, and an output it left
			// running at volume 0 is reused for the continuous tone.
			lock (_playerStopLock)
			{
				if (_playerStopPending)
				{
					_playerStopPending = false;
					_playerStopTimer?.Stop();
					if (PInvoke.ToneGen_IsPlaying(_toneGenInstance))
					{
						PInvoke.ToneGen_SetFrequency(_toneGenInstance, _continuousToneFrequency);
						PInvoke.ToneGen_SetVolume(_toneGenInstance, _continuousToneVolume);
						return;
					}
				}
			}

			// Start is only called when nothing is playing. If a tone sequence is still playing,
			// the continuous tone is not started.
			if (!PInvoke.ToneGen_IsPlaying(_toneGenInstance))
			{
				PInvoke.ToneGen_Start(_toneGenInstance, _continuousToneFrequency, _continuousToneVolume);
			}
		}

		/// <summary>
		/// Stops the continuous tone.
		/// </summary>
		public void StopContinuousTone()
		{
			if (_toneGenInstance == System.IntPtr.Zero)
			{
				return;
			}

			// This stops the same output that PlayTones uses, so it also ends a tone sequence that
			// is still playing.
			if (PInvoke.ToneGen_IsPlaying(_toneGenInstance))
			{
				PInvoke.ToneGen_Stop(_toneGenInstance);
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
			/// Create an instance of ToneGen.
			/// </summary>
			/// <returns>The instance handle.</returns>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern System.IntPtr ToneGen_Create();

			/// <summary>
			/// Start playing of continous wave tone using an instance of ToneGen.
			/// </summary>
			/// <param name="toneGenInstance">The handle to the instance of ToneGen to use.</param>
			/// <param name="frequencyHz">The frequency of wave tone to play in Hz.</param>
			/// <param name="volume">The volume for the wave tone playback, from 0 to 1.</param>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern bool ToneGen_Start(System.IntPtr toneGenInstance, double frequencyHz, double volume);

			/// <summary>
			/// Sets the tone's frequency in Hz.
			/// </summary>
			/// <param name="toneGenInstance">The handle to the instance of ToneGen to use.</param>
			/// <param name="frequencyHz">The frequency in Hz to be set.</param>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern void ToneGen_SetFrequency(System.IntPtr toneGenInstance, double frequencyHz);

			/// <summary>
			/// Sets the tone's volume.
			/// </summary>
			/// <param name="toneGenInstance">The handle to the instance of ToneGen to use.</param>
			/// <param name="volume">The normalized volume.</param>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern void ToneGen_SetVolume(System.IntPtr toneGenInstance, double volume);

			/// <summary>
			/// Stop playing of continous wave tone using an instance of ToneGen.
			/// </summary>
			/// <param name="toneGenInstance">The handle to the instance of ToneGen to use.</param>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern void ToneGen_Stop(System.IntPtr toneGenInstance);

			/// <summary>
			/// Tests whether a tone is being played.
			/// </summary>
			/// <param name="toneGenInstance">The handle to the instance of ToneGen to use.</param>
			/// <returns>Whether a tone is being played.</returns>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern bool ToneGen_IsPlaying(System.IntPtr toneGenInstance);

			/// <summary>
			/// Releases an instance of ToneGen.
			/// </summary>
			/// <param name="toneGenInstance">The handle to the instance of ToneGen to release.</param>
			[DllImport(_providerDLLName, CallingConvention = _providerCallingConvention)]
			public static extern void ToneGen_Release(System.IntPtr toneGenInstance);

			#endregion
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ToneGeneratorWASAPI"/> class.
		/// </summary>
		public ToneGeneratorWASAPI()
		{
			_toneGenInstance = PInvoke.ToneGen_Create();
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
			if (_toneGenInstance != System.IntPtr.Zero)
			{
				// The handle is zeroed after release so that later calls take the early-return
				// path. The stop timer is not disposed here.
				PInvoke.ToneGen_Release(_toneGenInstance);
				_toneGenInstance = System.IntPtr.Zero;
			}

			_isDisposed = true;
		}

		#endregion
	}
}
