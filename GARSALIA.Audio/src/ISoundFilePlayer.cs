/*
 * Declares the contract for playing a named sound file at a given volume.
 */
namespace GARSALIA.Audio
{
    public interface ISoundFilePlayer
    {
        void PlaySoundFile(string soundFile, double volume);
    }
}
