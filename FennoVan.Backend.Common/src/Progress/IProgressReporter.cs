/*
 * Tracks one long-running process: start it with or without a total step count, update it by step
 * or by message, terminate it, and get cancellation tokens for the work.
 */
using System.Threading;

namespace FennoVan.Backend.Common.Progress
{
    public interface IProgressReporter
    {
        void StartProcess(int totalSteps, bool canCancel = true, bool blocking = false, string message = null);
        void StartProcess(bool canCancel = true, bool blocking = false, string message = null);
        
        void UpdateProgress(int currentStep, string message = null);
        void UpdateProgress(string message);
        
        void TerminateProcess();

        CancellationToken GetToken(CancellationToken external);
        CancellationToken GetToken();
    }
}
