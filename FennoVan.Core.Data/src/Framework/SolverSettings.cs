/*
 * Holds the tuning parameters and two flags for a solver, each with a default. Machine creates one
 * of these for its SolverSettings property.
 */
using System;
using LanreFen.FennoVan.Core.Interfaces;

namespace FennoVan.Core.Data.Framework;

[Serializable]
public class SolverSettings : ISolverSettings
{
    /// <summary>
    /// Every property is writable, and nothing here checks ranges. For example, a zero iteration
    /// count or a negative tolerance is stored as given.
    /// </summary>
    public int MaxNumIterations { get; set; } = 100;
    public double AcceptanceCriteria { get; set; } = 1.0e-14;
    public double ConvergenceTolerance { get; set; } = 1.0e-14;
    public double LineSearchDamping { get; set; } = 0.5;
    public double SingularTolerance { get; set; } = 1e-6;

    public double Decay { get; set; } = 0.3;
    public double PerturbationGain { get; set; } = 0.1;
    public double MinimumPerturbationGain { get; set; } = 1e-4;

    public bool OptimizeMax { get; set; } = false;
    public bool UseNullspace { get; set; } = false;
}
