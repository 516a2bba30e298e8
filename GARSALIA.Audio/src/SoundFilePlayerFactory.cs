/*
 * Each factory creates its player once when the class is initialized, so every GetInstance call
 * returns that same shared object: the audio player in one case, a player that does nothing in the
 * other.
 */
namespace GARSALIA.Audio
{
    public static class SoundFilePlayerFactoryBaseImpl
    {
        private static readonly ISoundFilePlayer _instance = new SoundFilePlayerBaseImpl();
        public static ISoundFilePlayer GetInstance() => _instance;
    }

    public static class SoundFilePlayerFactoryTestDouble
    {
        private static readonly ISoundFilePlayer _instance = new SoundFilePlayerTestDouble();
        public static ISoundFilePlayer GetInstance() => _instance;
    }
}
