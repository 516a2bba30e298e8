/*
 * Checks the WASAPI tone and sound-file factories through the WAV file they write to a fixed temp
 * path. Each test deletes that file before playing so that only the new output is read.
 */
using System;
using System.IO;
using System.Threading;
using GARSALIA.Audio;
using GARSALIA.Audio.WASAPI;
using Xunit;

namespace Audio.Tests
{
	public class AudioTests
	{
		static readonly string Output = Path.Combine(Path.GetTempPath(), "GARSALIA.Audio.WASAPIProvider.out.wav");

		[Fact]
		public void ToneSequencePlaysTheRequestedFrequencyAndLength()
		{
			File.Delete(Output);
			ToneGeneratorFactoryWASAPI.GetInstance().PlayTones(new[] { new ToneDefinition { FrequencyHz = 500, DurationMs = 300, Volume = 1 } }, 0);
			// The output is stopped by the generator's timer one second after the sequence ends.
			for (int i = 0; i < 40 && !File.Exists(Output); i++) Thread.Sleep(100);
			// Polling stops after 40 tries of 100 ms; if the file is still missing after 4 s,
			// ReadAllBytes throws.
			byte[] wav = File.ReadAllBytes(Output);
			// After the sequence the volume drops to zero until the output stops: count the sounding part.
			int samples = (wav.Length - 44) / 2, crossings = 0;
			while (samples > 0 && BitConverter.ToInt16(wav, 44 + 2 * samples - 2) == 0) samples--;
			// Past the 44-byte header, a sign change between neighbouring 16-bit samples counts as
			// one crossing; a pure tone crosses twice per cycle.
			for (int i = 1; i < samples; i++)
				if ((BitConverter.ToInt16(wav, 44 + 2 * i - 2) < 0) != (BitConverter.ToInt16(wav, 44 + 2 * i) < 0)) crossings++;
			// At 8000 samples a second, 300 ms of 500 Hz gives 2400 samples and about 300
			// crossings, so 300 / 2 / 0.3 = 500 Hz.
			double seconds = samples / 8000.0;
			Assert.InRange(seconds, 0.28, 0.5);
			Assert.InRange(crossings / 2.0 / seconds, 450, 550);
		}

		[Fact]
		public void SoundFileReachesTheDevice()
		{
			File.Delete(Output);
			SoundFilePlayerFactoryWASAPI.GetInstance().PlaySoundFile("instrumentConnected", 0.5);
			var asm = typeof(SoundFilePlayerFactoryWASAPI).Assembly;
			using (var expected = new MemoryStream())
			{
				// The written file must equal the embedded resource byte for byte, header
				// included.
				asm.GetManifestResourceStream("GARSALIA.Audio.WASAPI.SoundFiles.instrumentConnected.wav").CopyTo(expected);
				Assert.Equal(expected.ToArray(), File.ReadAllBytes(Output));
			}
		}
	}
}
