/*
 * Describes one tone, which defaults to 440 Hz for 500 ms at full volume.
 */
namespace GARSALIA.Audio
{
    public class ToneDefinition
    {
        public double FrequencyHz = 440.0;
        public double DurationMs = 500.0;
        public double Volume = 1.0;
    }
}
