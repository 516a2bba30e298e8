/*
 * Simulation engine lifecycle: initialize with an optional sync, then start, pause, clean up and
 * exit; it exposes a state id and time.
 */
using System;

namespace FennoVan.Backend.Common.Validation
{
    public interface IValidationSimulationEngine
    {
        int StateId { get; }
        TimeSpan Time { get; }
        void Initialize(IValidationSync sync = null);
        void Start();
        void Pause();
        void CleanUp();
        void Exit();
    }
}
