/*
 * Implements IToneGenerator with members that all return without effect, so code that plays tones
 * runs silently and gets no exception from any of them.
 */
using System.Collections.Generic;

namespace GARSALIA.Audio
{
    internal class ToneGeneratorTestDouble : IToneGenerator
    {
        public void PlayTones(IEnumerable<ToneDefinition> tones, double portamentoTime)
        {
        }

        public void SetContinuousToneParameters(double frequencyHz, double volume, double portamentoTime)
        {
            // not needed
        }

        public void StartContinuousTone()
        {
            // not needed
        }

        public void StopContinuousTone()
        {
            // not needed
        }
    }
}
