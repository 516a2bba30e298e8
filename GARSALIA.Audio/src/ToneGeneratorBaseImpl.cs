/*
 * Plays a tone sequence through Console.Beep, one tone after another on the calling thread, and
 * logs any failure instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Logging;

namespace GARSALIA.Audio
{
    internal class ToneGeneratorBaseImpl : IToneGenerator
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ToneGeneratorBaseImpl");

        public void PlayTones(IEnumerable<ToneDefinition> tones, double portamentoTime)
        {
            // A null or empty sequence returns before any beep or log entry.
            if (tones == null) return;
            if (!tones.Any()) return;
            try
            {
                foreach(var t in tones)
                {
                    // Frequency and duration are rounded to whole numbers, so 440.6 Hz for 249.5
                    // ms beeps at 441 Hz for 250 ms. Each beep blocks until it ends, so the call
                    // lasts about the sum of all durations.
                    Console.Beep((int)Math.Round(t.FrequencyHz), (int)Math.Round(t.DurationMs));
                }
            }
            catch (Exception e)
            {
                // An exception from any beep ends the loop, so the remaining tones are skipped.
                logger.Error("exception while playing tones", e);
            }
        }

        public void SetContinuousToneParameters(double frequencyHz, double volume, double portamentoTime)
        {
            // not implemented
        }

        public void StartContinuousTone()
        {
            throw new NotImplementedException();
        }

        public void StopContinuousTone()
        {
            throw new NotImplementedException();
        }
    }
}
