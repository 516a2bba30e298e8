using GARSALIA.Core;
using System.Collections.Generic;
using UI.Interfaces;
using GARSALIA.Audio;
using System.Composition;
using System.Threading.Tasks;
using GARSALIA.Logging;

namespace UI.BusinessLogic
{
    /// <summary>
    /// Singleton to play 'sound' from GARSALIA.Common's sound generator
    /// </summary>
    [Export(typeof(ISoundStage)), Shared]
    public class SoundStage : ISoundStage
    {
        /// <summary>
        /// Every public call only enqueues a packet, so callers never wait on the audio device.
        /// </summary>
        private readonly GarsaliaQueue soundQueue = new GarsaliaQueue("Sound Stage");
        private readonly SoundStageQueueProcessor soundProcessor;

        /// <summary>
        /// Sets up the stage and begins the tone processor
        /// </summary>
        public SoundStage()
        {
            // The processor starts its thread in its own constructor, so playback can begin as
            // soon as the stage is built.
            soundProcessor = new SoundStageQueueProcessor(soundQueue, System.Threading.ThreadPriority.Normal);
        }

        /// <summary>
        /// Plays a series of tones.
        /// </summary>
        /// <param name="tones">A list of tone definitions. Noted that multiple tone definitions that are at the same timestamp
        /// will play simutaneously in a chord.</param>
        /// <param name="portamentoTime">Set the change time of the volume and frequency when transitioning between steps.
        /// The change starts at the beginning of each step.</param>
        public void PlayTones(IEnumerable<ToneDefinition> tones, double portamentoTime = 0)
        {
            soundQueue.Enqueue(new SoundStagePacketPlayTones
            { 
                tones = tones, 
                portamentoTime = portamentoTime,
            });
        }

        /// <summary>
        /// Change the attributes of the continuous tone without changing the timer state. Enqueue's a change task.
        /// </summary>
        /// <param name="frequencyHz">Begin from 10 Hz until 10 KHz.</param>
        /// <param name="volume">0.0 through 1.0.</param>
        /// <param name="portamentoTime">Change time of the frequency and volume. Starts the moment the change
        /// begins.</param>
        public void SetContinuousToneParameters(double frequencyHz, double volume, double portamentoTime)
        {
            soundQueue.Enqueue(new SoundStagePacketSetContinuousToneParameters
            {
                frequencyHz = frequencyHz,
                volume = volume,
                portamentoTime = portamentoTime,
            });
        }

        /// <summary>
        /// Begin playback of the continuous tone.
        /// </summary>
        public void StartContinuousTone()
        {
            soundQueue.Enqueue(new SoundStagePacketStartContinuousTone());
        }

        /// <summary>
        /// Stop the playback of the continuous tone generator. Given portamento times, it may be more elegant
        /// to set the volume down and wait to stop the generator.
        /// </summary>
        public void StopContinuousTone()
        {
            soundQueue.Enqueue(new SoundStagePacketStopContinuousTone());
        }

        /// <summary>
        /// Empty the tone buffer. Thread safe
        /// </summary>
        public void EmptyBuffer()
        {
            // Removes packets that are still waiting; a sound that is already playing keeps
            // playing.
            soundQueue.DequeueAll();
        }

        /// <summary>
        /// Stop processing the queue for packets (temporarily) - this currently prevents any currently-playing tones
        /// from continuing to play.
        /// </summary>
        public void PauseBuffer()
        {
            soundProcessor.PauseThread(true);
        }

        /// <summary>
        /// Resume processing the queue for packets.
        /// </summary>
        public void ResumeBuffer()
        {
            soundProcessor.ResumeThread(true);
        }

        /// <summary>
        /// Play a sound file via queue
        /// </summary>
        /// <param name="soundFile"></param>
        /// <param name="volume"></param>
        public void PlaySoundFile(string soundFile, double volume)
        {
            soundQueue.Enqueue(new SoundStagePacketPlaySoundFile()
            {
                soundFile = soundFile,
                volume = volume
            });
        }
    }

    /// <summary>
    /// A queue processor to asynchronously process sound packets.
    /// </summary>
    internal class SoundStageQueueProcessor : GarsaliaQueueProcessor
    {
        private readonly IToneGenerator _toneGenerator;
        private readonly ISoundFilePlayer _soundFilePlayer;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SoundStage");

        #region Constructors

        /// <summary>
        /// Creates a queue processor to consume sound packets.
        /// </summary>
        /// <param name="queueToProcess">A queue for the processor.</param>
        /// <param name="priority">Windows thread priority.</param>
        /// <param name="bBackgroundThread">Should the thread run in the background (close when the main thread closes)</param>
        public SoundStageQueueProcessor(GarsaliaQueue queueToProcess, System.Threading.ThreadPriority priority,
            bool bBackgroundThread = true) : base(queueToProcess)
        {

            // Unit tests use the test-double generator and player, so no audio device is needed.
            if (Globals.InUnitTest == false)
            {
                const string assignFor = "WASAPI";

                // Both devices are resolved by the same registration name from the container.
                _toneGenerator = Injection.IoC.Current.Container.GetInstance<IToneGenerator>(assignFor);
                _soundFilePlayer = Injection.IoC.Current.Container.GetInstance<ISoundFilePlayer>(assignFor);
            }
            else
            {
                _toneGenerator = ToneGeneratorFactoryTestDouble.GetInstance();
                _soundFilePlayer = SoundFilePlayerFactoryTestDouble.GetInstance();
            }

            // Must come after both devices are assigned, because packets may be processed as soon
            // as the thread starts.
            StartProcessor(priority, bBackgroundThread);
        }

        #endregion Constructors

        #region Processor Methods

        /// <summary>
        /// Process multiple sound packets by chronological precedence.
        /// </summary>
        /// <param name="data"></param>
        public override async Task OnProcessData(List<object> data)
        {
            // Within one batch only the newest packet of each type survives. For example, Set(a),
            // Start, Set(b) becomes null, Start, Set(b).
            if (data == null || data.Count < 1) return;

            // grab the last sound packet, if any, of each type for a collection
            // discard any others
            if (data.Count > 1)
            {
                var typesFound = new HashSet<System.Type>();

                // discard any repeated sound packet
                for (int iI = data.Count - 1; iI >= 0; iI--)
                {
                    System.Type type = data[iI].GetType();
                    if (typesFound.Contains(type))
                    {
                        // Slots are set to null rather than removed, and the pattern check below
                        // skips them.
                        data[iI] = null;
                    }
                    else
                    {
                        typesFound.Add(type);
                    }
                }
            }

            foreach (var packet in data)
            {
                // Stops partway through the batch once the processor is disposed or the queue
                // shield is active.
                if (_disposed || QueueShieldActive) break;

                if (packet is not SoundStagePacketBase soundPacket) continue;

                // No public method sets this flag, so every packet queued through SoundStage
                // reaches dispatch.
                if (soundPacket.interruptCurrentSound) continue;
   
                if (packet is SoundStagePacketPlayTones packetPlay)
                {
                    _toneGenerator.PlayTones(packetPlay.tones, packetPlay.portamentoTime);
                }
                else if (packet is SoundStagePacketSetContinuousToneParameters packetSet)
                {
                    _toneGenerator.SetContinuousToneParameters(packetSet.frequencyHz, packetSet.volume, packetSet.portamentoTime);
                }
                else if(packet is SoundStagePacketStartContinuousTone)
                {
                    _toneGenerator.StartContinuousTone();
                }
                else if (packet is SoundStagePacketStopContinuousTone)
                {
                    _toneGenerator.StopContinuousTone();
                }
                else if (packet is SoundStagePacketPlaySoundFile file)
                {
                    _soundFilePlayer.PlaySoundFile(file.soundFile, file.volume);
                }
            }
        }
        #endregion Processor Methods
    }

    /// <summary>
    /// Lightweight sound packets in case the sound generator bottlenecks.
    /// </summary>
    internal class SoundStagePacketBase 
    {
        public bool interruptCurrentSound = false;
    }
    internal class SoundStagePacketPlayTones : SoundStagePacketBase
    {
        public IEnumerable<ToneDefinition> tones;
        public double portamentoTime;
    }

    internal class SoundStagePacketPlaySoundFile : SoundStagePacketBase
    {
        public string soundFile;
        public double volume;
    }

    internal class SoundStagePacketSetContinuousToneParameters : SoundStagePacketBase
    {
        public double frequencyHz, volume, portamentoTime;
    }

    internal class SoundStagePacketStartContinuousTone : SoundStagePacketBase
    {
    }

    internal class SoundStagePacketStopContinuousTone : SoundStagePacketBase
    {
    }
}
