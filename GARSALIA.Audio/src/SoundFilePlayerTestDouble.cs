/*
 * Implements sound playback as a no-op, so callers run without producing audio.
 */
namespace GARSALIA.Audio
{
    internal class SoundFilePlayerTestDouble : ISoundFilePlayer
    {
        public void PlaySoundFile(string soundFile, double volume)
        {
        }
    }
}
