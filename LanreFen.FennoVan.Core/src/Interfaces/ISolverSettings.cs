/*
 * Solver tuning: iteration cap, tolerances, damping, null-space and max flags, decay and gains;
 * only the iteration cap and null-space flag are settable.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface ISolverSettings
    {
        int MaxNumIterations { get; set; }

        double AcceptanceCriteria { get; }
        double ConvergenceTolerance { get; }
        double LineSearchDamping { get; }
        double SingularTolerance { get; }

        bool UseNullspace { get; set; }
        bool OptimizeMax { get; }

        double Decay { get; }
        double PerturbationGain { get; }
        double MinimumPerturbationGain { get; }
    }
}
