/*
 * Asynchronous solver contract that solves from an initial condition, optionally bounded, takes a
 * cancellation token, and exposes iterations, error and result.
 */
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Math;
using System.Threading;
using System.Threading.Tasks;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface ISolver
    {
        int IterationCount { get; }
        double EstimatedError { get; }
        GenericVector Result { get; }

        Task<Success> SolveAsync(GenericVector initialCondition, CancellationToken token);
        /// <summary>
        /// Mind the parameter order: upper bounds come before lower bounds.
        /// </summary>
        Task<Success> SolveAsync(GenericVector initialCondition, GenericVector upperBounds, GenericVector lowerBounds, CancellationToken token);

        void Cancel();
    }
}
