using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Math;
using System;
using LanreFen.FennoVan.Core.StatusObjects.WarningObjects;
using LanreFen.FennoVan.Core.Interfaces;

namespace FennoVan.Backend.Common.Solver
{
  /// <summary>
  /// Members shared by machine solvers and planner solvers.
  /// </summary>
  public interface ISolverCommon
  {
    /// <summary>
    /// Number of joints each JointSet given to this solver is expected to hold.
    /// </summary>
    int JointCount { get; }

    /// <summary>
    /// Combined cost used when no cost is passed to an inverse call.
    /// </summary>
    IIkCostComposite GetCost();

    IIkCost GetLimitCost();

    IIkCost GetPostureCost();

    /// <summary>
    /// Tries to get the index of the specified joint.
    /// </summary>
    /// <param name="joint">The joint to find.</param>
    /// <param name="jtIdx">The index.</param>
    /// <returns>Gets true if the joint was found, otherwise false.</returns>
    bool TryGetJointIndex(BfKey joint, out int jtIdx);

    /// <summary>
    /// Determines the configuration from a joint set in this Solver instance.
    /// </summary>
    /// <param name="set">The joint set.</param>
    /// <param name="type">The type.</param>
    /// <returns>The Configuration. <code>null</code> in case this is not a robot solver.</returns>
    LanreFen.FennoVan.Core.Data.Motion.IConfiguration GetConfiguration(JointSet set, RobotType type = default(RobotType));

    /// <summary>
    /// Converts the specified internal and external joint values into a readable representation for this specific robot.
    /// </summary>
    /// <param name="internalValues">The internal joint values.</param>
    /// <param name="externalValues">The external axis values.</param>
    /// <param name="units">The unit system.</param>
    /// <returns>The specified joint values conform to the setting</returns>
    JointSet Convert(JointSet internalValues, JointSet externalValues, IUnitSystem units);

    /// <summary>
    /// Compares given real limits with the model; every mismatch found goes to missMatches.
    /// </summary>
    bool CheckJointLimits(JointSet realMaxLimits, JointSet realMinLimit, out List<JointLimitMissmatch> missMatches);
  }

  /// <summary>
  /// Solver working on the live machine model.
  /// </summary>
  public interface IMachineSolver : ISolverCommon
  {
    /// <summary>
    /// Item1 and Item2 are the two limit sets; which is min or max is not given here.
    /// </summary>
    Tuple<JointSet, JointSet> GetJointLimits();

    /// <summary>
    /// Per-joint weights, optionally taken around a given joint set.
    /// </summary>
    List<double> GetNormalizedJointWeights(JointSet aroundThisPoint = null);

    /// <summary>
    /// Forward kinematics to an absolute transform; the toolId overload takes a given tool into
    /// account.
    /// </summary>
    Success TryGetAbsoluteForward(JointSet jointValues, out Transform transform);
    Success TryGetAbsoluteForward(JointSet jointValues, BfKey toolId, out Transform transform);

    /// <summary>
    /// Single solution seeded from initialCondition; lockExternals keeps external axes fixed.
    /// </summary>
    Success TryGetAbsoluteInverse(Transform absoluteTransform, out JointSet jointValues, JointSet initialCondition, bool lockExternals = false);
    Success TryGetAbsoluteInverse(Transform absoluteTransform, BfKey toolId, out JointSet jointValues, JointSet initialCondition, bool lockExternals = false);

    /// <summary>
    /// All solutions found, not only the nearest one.
    /// </summary>
    Success TryGetAbsoluteInverse(Transform absoluteTransform, out List<JointSet> jointValues, bool lockExternals = false);
    Success TryGetAbsoluteInverse(Transform absoluteTransform, BfKey toolId, out List<JointSet> jointValues, bool lockExternals = false);

    /// <summary>
    /// Solves against the given simulation state with an optional custom cost.
    /// </summary>
    Success TryGetAbsoluteInverse(int stateId, Transform absoluteTransform, BfKey toolId, out List<JointSet> jointValues, IIkCostComposite cost = null, bool lockExternals = false);

    /// <summary>
    /// External axes are fixed to fixedExternal; only robot joints are solved.
    /// </summary>
    Success TryGetAbsoluteInverseFixedExternal(Transform absoluteTransform, out JointSet input, JointSet fixedExternal);
    Success TryGetAbsoluteInverseFixedExternal(Transform absoluteTransform, BfKey toolId, out JointSet input, JointSet fixedExternal);
  }

  /// <summary>
  /// Solver that works on a given planning state instead of the live model.
  /// </summary>
  public interface IPlannerSolver : ISolverCommon
  {
    /// <summary>
    /// stateId picks which planning state's geometry is used.
    /// </summary>
    Success TryGetAbsoluteForward(int stateId, JointSet jointValues, out Transform transform);
    Success TryGetAbsoluteForward(int stateId, JointSet jointValues, BfKey toolId, out Transform transform);

    /// <summary>
    /// A null cost falls back to the solver's default cost.
    /// </summary>
    Success TryGetAbsoluteInverse(int stateId, Transform absoluteTransform, out JointSet jointValues, JointSet initialCondition, IIkCostComposite cost = null);
    Success TryGetAbsoluteInverse(int stateId, Transform absoluteTransform, BfKey toolId, out JointSet jointValues, JointSet initialCondition, IIkCostComposite cost = null);

    Success TryGetAbsoluteInverse(int stateId, Transform absoluteTransform, out List<JointSet> jointValues, IIkCostComposite cost = null);
    Success TryGetAbsoluteInverse(int stateId, Transform absoluteTransform, BfKey toolId, out List<JointSet> jointValues, IIkCostComposite cost = null);

    /// <summary>
    /// External axes are taken from fixedExternal and not solved.
    /// </summary>
    Success TryGetAbsoluteInverseFixedExternal(int stateId, Transform absoluteTransform, out JointSet input, JointSet fixedExternal, IIkCostComposite cost = null);
    Success TryGetAbsoluteInverseFixedExternal(int stateId, Transform absoluteTransform, BfKey toolId, out JointSet input, JointSet fixedExternal, IIkCostComposite cost = null);
  }
}
