/*
 * Holds one shared tone generator per factory, created once at class initialization: the
 * Console.Beep-based generator, or one whose calls do nothing.
 */
namespace GARSALIA.Audio
{
    public static class ToneGeneratorFactoryBaseImpl
    {
        private static readonly IToneGenerator _instance = new ToneGeneratorBaseImpl();
        public static IToneGenerator GetInstance() => _instance;
    }

    public static class ToneGeneratorFactoryTestDouble
    {
        private static readonly IToneGenerator _instance = new ToneGeneratorTestDouble();

        public static IToneGenerator GetInstance() => _instance;
    }
}
