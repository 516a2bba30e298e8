/*
 * Computes a network alignment by collecting instruments, allowed point groups and optional
 * nominal points from prescribed child slots, then building a NetworkAlignmentSolver from each
 * instrument's XYZ observations. After solving, it records per-point errors and, when at least
 * three nominals exist, best-fits the solved composite points to the nominals. It then writes new
 * instrument transforms, spawning one change per updated instrument, and refills the composite
 * group output slot with the solved points. The required order is correlate, check the point
 * count, guess, solve, harvest errors, run the nominal fit, rebuild the composite group, then
 * update instruments. Any failure sets a reason and clears every result through a local helper.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;


namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Alignment whose inputs live in three InputBucket slots and whose output is a PointGroupToy
    /// slot, all addressed by the Ids values.
    /// </summary>
    [System.Serializable]
    public class AlignmentNetwork : Alignment
    {
        /// <summary>Prescribed slots, apart from those of the Alignment it extends.</summary>
        public enum Ids { Instruments = 43, PointGroups = 44, NominalPoints = 46, CompositeGroup = 47 }

        private static ILogIt logger = LogItFactory.Instance.GetLogger("AlignmentNetwork");

        /// <summary>
        /// Holds the nominal fit statistics only after a nominal fit has run; it is null when fewer
        /// than three nominals are given or after any failure.
        /// </summary>
        private FitResults nominalFitResults = null;
        private ErrorSet nominalErrorSet = null;

        public AlignmentNetwork(AlignmentBehavior behavior) : base(behavior) { }

        public FitResults NominalFitResults { get { return nominalFitResults; } set { nominalFitResults = value; } }
        public ErrorSet NominalErrorSet { get { return nominalErrorSet; } set { nominalErrorSet = value; } }

        /// <summary>
        /// Returns every instrument in the bucket, including the first one, which Compute leaves
        /// unchanged when no nominal fit runs.
        /// </summary>
        public override List<Instrument> GetAffectedInstruments() { return GetInstruments(); }

        public List<Instrument> GetInstruments()
        {
            return GetInstrumentsBucket()?.GetSpecificChildToysAndDrillContainers<Instrument>();
        }
        public InputBucket GetInstrumentsBucket() { return GetPrescribedChildsToy((int)Ids.Instruments) as InputBucket; }
        public InputBucket GetInstrumentsBucketOrAdd() { return GetPrescribedChildsToyOrAdd((int)Ids.Instruments) as InputBucket; }

        public List<PointGroupToy> GetPointGroups()
        {
            return GetPointGroupsBucket()?.GetSpecificChildToysAndDrillContainers<PointGroupToy>();
        }
        public InputBucket GetPointGroupsBucket() { return GetPrescribedChildsToy((int)Ids.PointGroups) as InputBucket; }
        public InputBucket GetPointGroupsBucketOrAdd() { return GetPrescribedChildsToyOrAdd((int)Ids.PointGroups) as InputBucket; }

        public List<PointToy> GetNominalPoints()
        {
            return GetNominalPointsBucket()?.GetSpecificChildToysAndDrillContainers<PointToy>();
        }
        public InputBucket GetNominalPointsBucket() { return GetPrescribedChildsToy((int)Ids.NominalPoints) as InputBucket; }
        public InputBucket GetNominalPointsBucketOrAdd() { return GetPrescribedChildsToyOrAdd((int)Ids.NominalPoints) as InputBucket; }

        public PointGroupToy GetCompositeGroup() { return GetPrescribedChildsToy((int)Ids.CompositeGroup) as PointGroupToy; }
        public PointGroupToy GetCompositeGroupOrAdd() { return GetPrescribedChildsToyOrAdd((int)Ids.CompositeGroup) as PointGroupToy; }


        /// <summary>
        /// Creates only the three input slots; the composite group slot is created on demand by
        /// UpdateCompositeGroup.
        /// </summary>
        public override void MakeRequiredChildren()
        {
            GetInstrumentsBucketOrAdd();
            GetPointGroupsBucketOrAdd();
            GetNominalPointsBucketOrAdd();
        }


        public override bool Compute(List<SpawnedChange> spawnedChanges, System.Threading.CancellationTokenSource cancelToken = null)
        {
            // Cleared first so that a successful run leaves no stale reason from an earlier
            // failure.
            ReasonComputationIsInvalid = null;
            List<Instrument> insts;
            List<PointGroupToy> pgs;
            List<PointToy> nominals;
            // Only reading the three child lists happens under the lock; solving and writing back
            // below run outside it.
            lock (this)
            {
                insts = GetInstruments();
                pgs = GetPointGroups();
                nominals = GetNominalPoints();
            }
            // A missing instruments bucket and an empty one both count as zero instruments.
            if ((insts?.Count ?? 0) < 1)
            {
                ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_instruments);
                invalidateFitResults();
                return false;
            }

            // build up the network problem that we want to solve
            var solver = new NetworkAlignmentSolver();
            foreach (var inst in insts)
            {
                // Each network instrument starts from the instrument's current InstTrans and keeps
                // a reference back to the instrument.
                var netInst = new NetworkAlignmentInstrument(solver, inst.Name, inst.InstTrans, inst.UncertaintyProfile, inst);
                if (inst.UncertaintyProfile != null)
                {
                    logger.Info($"{inst.Name}, Uncertainty {inst.UncertaintyProfile}");

                }
                var meas = GetMeasurements(inst);
                // A measurement is added only when its target belongs to one of the listed point
                // groups; if there is no point-group list, no measurements are added.
                foreach (var ob in meas)
                {
                    var targ = ob.GetTarget();

                    var group = targ?.GetPointGroup();
                    if (group != null && pgs?.Contains(group) == true) // is it an allowed Point Group
                    {
                        netInst.AddMeasurement(targ.Name, ob.Measurement, targ);
                    }
                }
                solver.Instruments.Add(netInst);
            }
            solver.CorrelatePoints();
            // Fewer than three network points after correlation fail the compute before any
            // transform guess is made.
            if (solver.Points.Count < 3)
            {
                ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_3_points_with_matching_names);
                invalidateFitResults();
                return false;
            }
            // Initial transforms must be guessed before SolveNetwork runs.
            solver.GuessInitialTransforms();
            if (!solver.SolveNetwork(cancelToken))
            {
                ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Failed_to_compute_alignment);
                invalidateFitResults();
                return false;
            }

            HarvestErrorsFromNetworkSolver(solver);

            // The composite points are new PointToys named after the network points and placed at
            // their solved world positions.
            var compositePoints = GetCompositePoints(solver);

            // did the user give any nominal points?  - use it to adjut trans
            NScalingTransform nominalAlignTrans = null;
            // A nominal fit is attempted with 3 or more nominals, matching the 3 name matches
            // needed below.
            if (nominals != null && nominals.Count >= 3)
            {
                // need to perform 3-dim fit without scaling factored in

                var matches = BestFitPointsHelper.NameMatchPointSets(nominals, compositePoints, out var redundancies);

                // Redundant name matches or fewer than three pairs fail the whole compute even
                // though the network solved, and invalidateFitResults also discards the network
                // errors just harvested.
                if (redundancies || matches.Count < 3)
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Nominal_fit_requires_3_points_with_matching_names);
                    logger.Error($"No fit match: matchups = {matches.Count}, redundant = {redundancies}");
                    invalidateFitResults();
                    return false;
                }

                // Item1 of each match indexes the nominals and Item2 indexes the composite points.
                var bfPoints = matches.Select(match => new BestFitPoint()
                {
                    name = nominals[match.Item1].Name,
                    nominal = nominals[match.Item1].GetNVector(),
                    actual = compositePoints[match.Item2].GetNVector()
                }).ToList();
                var nominalSolver = new BestFitPointsToPoints() { points = bfPoints };
                // RunFit runs only when Guess succeeds, because of the short-circuit "||".
                if (!nominalSolver.Guess() || !nominalSolver.RunFit())
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Failed_to_compute_nominal_alignment);
                    invalidateFitResults();
                    return false;
                }
                NominalFitResults = nominalSolver.GetStatistics(false);
                logger.Debug($"Composite to nominal: {NominalFitResults}");

                NominalErrorSet = BestFitPointsHelper.GetErrorSetFromFit(nominalSolver);
                NominalErrorSet.DebugWrite();

                // Kept to be applied below to the composite points and to each instrument's
                // InstrumentToWorld.
                nominalAlignTrans = nominalSolver.trans;
            }
            else
            {
                // With fewer than three nominals, no nominal fit runs, and results from a previous
                // run are dropped.
                NominalFitResults = null;
                NominalErrorSet = null;
            }

            UpdateCompositeGroup(solver, nominalAlignTrans);

            // update each individual instrument and spawn a change for each one
            for (int i = (nominalAlignTrans != null ? 0 : 1); i < insts.Count; i++)
            {
                // Without a nominal fit the loop starts at 1, so the first instrument keeps its
                // transform and spawns no change; with one, every instrument is updated. For
                // example, with three instruments and no nominals only indices 1 and 2 change. The
                // index i also works for solver.Instruments because network instruments were added
                // in the same order as insts.
                var inst = insts[i];
                var netInst = solver.Instruments[i];
                NScalingTransform deltaTrans = netInst.DeltaTrans;
                if (nominalAlignTrans == null)
                {
                    inst.InstTrans = netInst.InstrumentToWorld;
                }
                else
                {
                    // Left-multiplying applies the nominal alignment after the network's
                    // instrument-to-world transform, and the delta is adjusted the same way.
                    inst.InstTrans = nominalAlignTrans * netInst.InstrumentToWorld;
                    inst.InstTrans.Normalize();
                    deltaTrans = nominalAlignTrans * netInst.DeltaTrans;
                    deltaTrans.Normalize();
                }
                // Each change carries the delta transform, the instrument, and this alignment as
                // its source.
                spawnedChanges.Add(new SpawnedChangeInstrumentTransform(deltaTrans, inst, this.YieldList<Toy>()));
                logger.Info($"NEW INSTRUMENT trans for {inst.Name} = {inst.InstTrans}");
                inst.HasBeenAligned = true;
            }
            // ComputationValid is set only here; the failure paths leave it untouched.
            ComputationValid = true;
            return true;

            // Clears both the network and the nominal results and removes the composite points, so
            // no partial output survives a failure.
            void invalidateFitResults()
            {
                LastFitResults = null;
                LastErrorSet = null;
                NominalFitResults = null;
                NominalErrorSet = null;
                ClearCompositeGroup();
            }
        }

        /// <summary>
        /// The composite group is an output slot, so it is not listed among the inputs.
        /// </summary>
        public override List<int> GetPrescribedInputs()
        {
            return new List<int>() { (int)Ids.Instruments, (int)Ids.PointGroups, (int)Ids.NominalPoints };
        }

        public override List<int> GetPrescribedOutputs()
        {
            return new List<int>() { (int)Ids.CompositeGroup };
        }

        /// <summary>
        /// A multi-item source is expected as a List&lt;object&gt;, from which non-Toy entries are
        /// dropped; a single Toy becomes a one-item list, and any other value gives null.
        /// </summary>
        public static List<Toy> GetToysFromSourceEntity(object sourceEntity)
        {
            // if multiple items in group, expect a List<object>
            if (sourceEntity is List<object> objList)
            {
                return objList.OfType<Toy>().ToList();
            }
            if (sourceEntity is Toy toy)
            {
                return toy.YieldList();
            }
            return null;
        }

        /// <summary>
        /// Builds one error item per network point, with one sub-item per measurement that pairs
        /// Measurements[i] with ComponentErrors[i], so the two lists must line up index for index.
        /// A point without component errors still gets an item, but with no value and no sub-items.
        /// </summary>
        private void HarvestErrorsFromNetworkSolver(NetworkAlignmentSolver solver)
        {
            var errItems = new List<ErrorItem>();
            foreach (var pt in solver.Points)
            {
                var errItem = new ErrorItemWithItems()
                {
                    Name = pt.Name,
                    SourceEntity = pt.GetSourceObjects()
                };
                if (pt.ComponentErrors != null)
                {
                    errItem.Value = pt.GetMaxError();
                    for (int i = 0; i < pt.Measurements.Count; i++)
                    {
                        var meas = pt.Measurements[i];
                        var compErr = pt.ComponentErrors[i];
                        errItem.ErrorList.Add(new ErrorItem()
                        {
                            Name = meas.SourceInstrument.Name,
                            Value = compErr.Length(),
                            SourceEntity = meas.SourceMeasurementObject
                        });
                    }
                }
                errItems.Add(errItem);
            }
            // Compute calls this only after checking for at least three points, so the branch that
            // leaves LastErrorSet null is not reached from there.
            if (errItems.Count < 1)
            {
                LastErrorSet = null;
            }
            else
            {
                LastErrorSet = new ErrorSet();
                LastErrorSet.ErrorList.AddRange(errItems);
            }
            LastFitResults = solver.GetFitResults();
            DebugResults();
        }

        private void DebugResults()
        {
            logger.Debug("Network Alignment Completed --------------------");
            logger.Debug($"{LastFitResults}");
            foreach (var err in LastErrorSet.ErrorList)
            {
                logger.Debug($"{err.Name}, Max Err {err.Value}");
                if (err is ErrorItemWithItems expanded)
                {
                    if (expanded.ErrorList?.Count > 0)
                    {
                        foreach (var sub in expanded.ErrorList)
                        {
                            logger.Debug($"--- {sub.Name}, Meas Err {sub.Value}");
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Only XYZ observations take part in the network; other observation types are filtered
        /// out.
        /// </summary>
        List<ObservationXyz> GetMeasurements(Instrument inst)
        {
            return inst.GetAllObservations().OfType<ObservationXyz>().ToList();
        }

        /// <summary>
        /// Each call creates a fresh, unattached set of PointToys; Compute calls this twice, once
        /// for the nominal fit and once inside UpdateCompositeGroup.
        /// </summary>
        List<PointToy> GetCompositePoints(NetworkAlignmentSolver net)
        {
            var points = new List<PointToy>();
            foreach (var pt in net.Points)
            {
                var pointer = new PointToy { Name = pt.Name, Point = pt.ComputedPointInWorld };
                points.Add(pointer);
            }
            return points;
        }

        /// <summary>
        /// Removes the old composite points before adding the new ones, so the group holds only the
        /// latest solve. Without a nominal transform, each point is stored exactly as solved.
        /// </summary>
        void UpdateCompositeGroup(NetworkAlignmentSolver net, NScalingTransform nominalAlignTrans)
        {
            var points = GetCompositePoints(net);
            ClearCompositeGroup();
            var pointsGroup = GetCompositeGroupOrAdd();
            foreach (var pt in points)
            {
                // The nominal alignment, scale included, is applied to each composite point.
                var aug = new PointToy { Name = pt.Name, Point = nominalAlignTrans == null ? pt.Point : nominalAlignTrans * pt.Point };
                pointsGroup.AddChildAugmentToyNameIfNeeded(new Cubby(aug));
            }
        }

        /// <summary>
        /// Removes the group's points from the building but keeps the group itself; it does nothing
        /// if either the group or the building is absent.
        /// </summary>
        void ClearCompositeGroup()
        {
            var pg = GetCompositeGroup();
            if (pg == null)
                return;
            var pts = pg.GetSpecificChildToysAndDrillContainers<PointToy>();
            var building = GetBuilding();
            if (building == null)
                return;
            foreach (var pt in pts)
            {
                building.RemoveToy(pt, true);
            }
        }

        /// <summary>
        /// Builds and attaches the child for this class's own slot ids and passes any other id to
        /// the base alignment.
        /// </summary>
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby ret = null;
            if (id == (int)Ids.Instruments)
            {
                ret = new Cubby(new InputBucket { Name = Strings.Instruments }, id);
                AddChild(ret);
            }
            else if (id == (int)Ids.PointGroups)
            {
                ret = new Cubby(new InputBucket { Name = Strings.Point_Groups }, id);
                AddChild(ret);
            }
            else if (id == (int)Ids.NominalPoints)
            {
                ret = new Cubby(new InputBucket { Name = Strings.Nominal_Points }, id);
                AddChild(ret);
            }
            else if (id == (int)Ids.CompositeGroup)
            {
                ret = new Cubby(new PointGroupToy { Name = Strings.Composite_Group }, id);
                AddChild(ret);
            }
            if (ret == null)
            {
                ret = base.MakePrescribedChild(id);
            }
            return ret;
        }
    }
}
