using System.IO;
using System.Threading;
using GARSALIA.Audio;
using GARSALIA.Audio.WASAPI;
using Xunit;

// The tests share one generator and one output file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Audio.Tests
{
	public class ToneGeneratorWASAPITests
	{
		static readonly string Output = Path.Combine(Path.GetTempPath(), "GARSALIA.Audio.WASAPIProvider.out.wav");

		[Fact]
		public void ContinuousToneStartedRightAfterASequenceKeepsSounding()
		{
			var generator = ToneGeneratorFactoryWASAPI.GetInstance();
			File.Delete(Output);
			generator.PlayTones(new[] { new ToneDefinition { FrequencyHz = 500, DurationMs = 100, Volume = 1 } }, 0);
			generator.SetContinuousToneParameters(1000, 1, 0);
			generator.StartContinuousTone();

			// The sequence's output would be stopped one second after it ended; the continuous tone outlasts that.
			Thread.Sleep(1500);
			Assert.False(File.Exists(Output));
			generator.StopContinuousTone();
			Assert.True(File.Exists(Output));
		}
	}
}
