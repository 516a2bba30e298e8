/*
 * Mutable holder of run and pause flags plus a mode, with no rule linking them.
 */
namespace LanreFen.FennoVan.Core.Services.Execution
{
    public class ExecutionState
    {
        public bool IsRunning { get; set; }

        public bool IsPaused { get; set; }

        public ExecutionMode Mode { get; set; }
    }
}
