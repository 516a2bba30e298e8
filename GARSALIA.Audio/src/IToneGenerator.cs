/*
 * Declares tone output: playing a sequence of ToneDefinition values, and a continuous tone that is
 * configured, started and stopped by separate calls.
 */
using System.Collections.Generic;

namespace GARSALIA.Audio
{
    public interface IToneGenerator
    {
        void PlayTones(IEnumerable<ToneDefinition> tones, double portamentoTime);

        void SetContinuousToneParameters(double frequencyHz, double volume, double portamentoTime);

        void StartContinuousTone();

        void StopContinuousTone();
    }
}
