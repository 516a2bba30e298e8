using System;
using NAudio.Wave;
using GARSALIA.Logging;

namespace GARSALIA.Audio
{
    /// <summary>
    /// Plays embedded WAV resources and keeps at most one output device alive between calls.
    /// </summary>
    internal class SoundFilePlayerBaseImpl : ISoundFilePlayer
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SoundFilePlayerBaseImpl");

        private WaveOutEvent m_Previous = null;
        private WaveStream m_PreviousChannel = null;

        /// <summary>
        /// Converts a normalized float (0 to 1) to a UInt value
        /// </summary>
        private uint GetWaveOutVolumeFromNormalizedVolume(double volume)
        {
            if (volume < 0.0) volume = 0.0;
            if (volume > 1.0) volume = 1.0;
            UInt32 v = (UInt32)Math.Round(volume * 65535.0);
            return (v << 16) + v;
        }

        /// <summary>
        /// Returns a sound file as a stream (internal use only)
        /// </summary>
        private System.IO.Stream GetSoundFileStream(string soundFile)
        {
            var a = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the assembly name, then "SoundFiles", then the file name with
            // ".wav" added; an unknown name yields null and nothing plays.
            return a.GetManifestResourceStream(a.GetName().Name + ".SoundFiles." + soundFile + ".wav");
        }

        public void PlaySoundFile(string soundFile, double volume)
        {
            try
            {
                logger.Trace($"playing {soundFile} at volume={volume}");
                this.GetWaveOutVolumeFromNormalizedVolume(volume);
                System.IO.Stream soundStream = this.GetSoundFileStream(soundFile);
                // Stopping and disposing the earlier device first means a new sound cuts off the
                // one still playing.
                if (m_Previous != null)
                {
                    m_Previous.Stop();
                    m_Previous.Dispose();
                    m_PreviousChannel?.Dispose();
                }
                if (soundStream != null)
                {
                    // The channel (and with it the reader and stream) stays open while the sound
                    // plays; it is disposed when the next sound replaces it.
                    var channel = new NAudio.Wave.WaveChannel32(new NAudio.Wave.WaveFileReader(soundStream));
                    m_PreviousChannel = channel;
                    m_Previous = new WaveOutEvent();
                    // Volume is passed through as given, so values outside 0 to 1 reach
                    // the device unclamped.
                    m_Previous.Volume = (float)volume;
                    m_Previous.Init(channel);
                    m_Previous.Play();
                }
            }
            catch (Exception e)
            {
                logger.Error("exception while playing sound file", e);
            }
        }
    }
}
