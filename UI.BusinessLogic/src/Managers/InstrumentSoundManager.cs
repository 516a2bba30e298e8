/*
 * Turns instrument, scanner and navigation events into audio feedback by asking a sound stage to
 * play short generated tone sequences or named sound files. Most event handlers first read the
 * instrument-sound application setting and return silently when it is off. The stage is taken from
 * the IoC container on first use and cached, so all handlers and the buffer controls share one
 * instance. The pause, resume and empty buffer calls pass straight through to that stage and do
 * not read the setting.
 */
using System.Collections.Generic;

using GARSALIA.Audio;
using GARSALIA.Core;

using CommonServiceLocator;

using UI.Interfaces;
using UI.Injection;
using UI.BusinessLogic.Managers;
using UI.Settings.Base;
using UI.Settings;

namespace UI.BusinessLogic.Managers
{
    public class InstrumentSoundManager: IInstrumentSoundManager
    {
        /// <summary>
        /// Read again on every call rather than cached, so a change to the overwrite settings
        /// profile applies from the next event onward.
        /// </summary>
        private bool PlaySounds
        {
            get
            {
                return OverwriteSettingsProfile<ApplicationSettings>.Instance.PlayInstrumentSounds;
            }
        }

         const double _volume = 1.0;

        /// <summary>
        /// Second argument to PlayTones for the two-tone button sequence;
        /// OnMeasurementTargetChanged passes its own literal 0.02 instead.
        /// </summary>
        const double _portamentoTime = 0.08;

        ISoundStage cachedStage;

        public void OnProbeMeasurement()
        {
            if (!PlaySounds)
                return;

            Stage.PlayTones(new ToneDefinition
            {
                FrequencyHz = 550,
                DurationMs = 20,
                Volume = _volume
            }.Yield());
        }

        public void OnCannotTakeMeasurement()
        {
            if (!PlaySounds)
                return;

            // The same sound file is used by OnCannotDeleteLastMeasurement.
            Stage.PlaySoundFile("cantDoThat");
        }


        public void OnScanMeasurement(double percentMaxPoints, double idealRangeFactor)
        {
            if (!PlaySounds)
                return;

            // Clamp to 0–100 so the derived frequency stays between 100 and 440 Hz.
            if (percentMaxPoints < 0.0)
                percentMaxPoints = 0.0;

            if (percentMaxPoints > 100)
                percentMaxPoints = 100;

            // Linear map where 0% gives 100 Hz, 50% gives 270 Hz and 100% gives 440 Hz; the int
            // cast then truncates, so 33% gives 212.2 and plays as 212.
            var freq = 100 + (percentMaxPoints / 100) * 340;

            // At 5 ms and 0.4 volume, each scan tick is shorter and quieter than the other tones,
            // which play at full volume.
            Stage.PlayTones(new ToneDefinition
            {
                FrequencyHz = (int)freq,
                DurationMs = 5,
                Volume = 0.4,
            }.Yield());
        }


        public void OnScannerStatusChanged(GARSALIA.Backplane.InstPakScanSignal.Signal signal)
        {
            if (!PlaySounds)
                return;

            // Signals other than scan started and scan stopped play nothing.
            switch (signal)
            {
                case GARSALIA.Backplane.InstPakScanSignal.Signal.ScanStarted:
                    Stage.PlaySoundFile("scannerOn");
                    break;

                case GARSALIA.Backplane.InstPakScanSignal.Signal.ScanStopped:
                    Stage.PlaySoundFile("scannerOff");
                    break;
            }
        }

        public void OnInstrumentButtonPress(string functionName)
        {
            if (!PlaySounds)
                return;

           // The function name must match exactly, including case; any other name plays nothing.
           switch (functionName)
            {
                case "Delete Last Feature":
                    Stage.PlaySoundFile("computer-error");
                    break;

                case "Iterate Meas Profile":
                    // A rising pair, 440 Hz then 880 Hz, each lasting 80 ms.
                    Stage.PlayTones(new List<ToneDefinition>
                    {
                        new ToneDefinition
                            {
                                FrequencyHz = 440,
                                DurationMs = 80,
                                Volume = _volume,
                            },
                         new ToneDefinition
                            {
                                FrequencyHz = 880,
                                DurationMs = 80,
                                Volume = _volume,
                            }
                        },
                        _portamentoTime
                    );
                    break;
            }
        }

        public void OnInstrumentTipChange()
        {
            if (!PlaySounds)
                return;
        }

        public void OnWentToPreviousTarget()
        {
            if (!PlaySounds)
                return;

            // 800 Hz, compared with 300 Hz for moving to the next target.
            Stage.PlayTones(new ToneDefinition
            {
                FrequencyHz = 800,
                DurationMs = 20,
                Volume = _volume,
            }.Yield());
        }

        public void OnWentToNextTarget()
        {
            if (!PlaySounds)
                return;

            Stage.PlayTones(new ToneDefinition
            {
                FrequencyHz = 300,
                DurationMs = 20,
                Volume = _volume,
            }.Yield());
        }

        public void OnLastMeasurementDeleted()
        {
            if (!PlaySounds)
                return;

            Stage.PlayTones(new ToneDefinition
            {
                FrequencyHz = 350,
                DurationMs = 40,
                Volume = _volume,
            }.Yield());
        }

        public void OnCannotDeleteLastMeasurement()
        {
            if (!PlaySounds)
                return;

            Stage.PlaySoundFile("cantDoThat");
        }

        public void OnMeasurementTargetChanged()
        {
            // A falling pair, 350 Hz then 200 Hz, each lasting 25 ms.
            Stage.PlayTones(new List<ToneDefinition>
            {
                new ToneDefinition
                    {
                        FrequencyHz = 350,
                        DurationMs = 25,
                        Volume = _volume,
                    },
                 new ToneDefinition
                    {
                        FrequencyHz = 200,
                        DurationMs = 25,
                        Volume = _volume,
                    }
                }
                , 0.02);
        }

        public void OnInstrumentConnected()
        {
            if (!PlaySounds)
                return;

            // Unlike the other sound-file calls, this one passes the volume explicitly.
            Stage.PlaySoundFile("instrumentConnected", _volume);
        }

        public void OnInstrumentDisconnected()
        {
            if (!PlaySounds)
                return;

            Stage.PlaySoundFile("instrumentDisconnected", _volume);
        }

        public void OnInstrumentRemovedLastProjectionPlane()
        {
            if (!PlaySounds)
                return;

            // At 1300 Hz, this is the highest tone this manager plays.
            Stage.PlayTones(new ToneDefinition
            {
                FrequencyHz = 1300,
                DurationMs = 50,
                Volume = _volume,
            }.Yield());
        }

        public void PauseSoundBuffer()
        {
            Stage.PauseBuffer();
        }

        public void ResumeSoundBuffer()
        {
            Stage.ResumeBuffer();
        }

        public void EmptySoundBuffer()
        {
            Stage.EmptyBuffer();
        }

        /// <summary>
        /// The container is queried only while the cache is null, so a null result is requested
        /// again on the next access.
        /// </summary>
        private ISoundStage Stage => cachedStage ?? (cachedStage = IoC.Current.Container.GetInstance<ISoundStage>());
    }
}
