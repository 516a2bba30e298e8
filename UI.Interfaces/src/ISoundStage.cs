/*
 * Plays tone sequences, a continuous tone with settable frequency and volume, and sound files,
 * with controls to empty, pause and resume a buffer.
 */
using System.Collections.Generic;
using GARSALIA.Audio;

namespace UI.Interfaces;

public interface ISoundStage
{
	void PlayTones(IEnumerable<ToneDefinition> tones, double portamentoTime = 0d);
	void SetContinuousToneParameters(double frequencyHz, double volume, double portamentoTime);
	void StartContinuousTone();
	void StopContinuousTone();
	void EmptyBuffer();
	void PauseBuffer();
	void ResumeBuffer();
	void PlaySoundFile(string soundFile, double volume = 1.0);
}
