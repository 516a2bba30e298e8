/*
 * Fits an instrument's transform to the residual-producing relationships found under an
 * alignment's relationship input container, and reports how well each relationship and the whole
 * set fit. PerformAlignment reads the cubby/toy pairs under a lock on the alignment and syncs one
 * summary per pair. When the alignment is active, it builds a fitter over an
 * InstrumentVariableCoupler, seeds it with geometric guesses, solves it and classifies the
 * constraint situation. It then rebuilds the per-pair and overall linear and angular error
 * statistics. While the fit runs, PrepareToBeginRelationshipFit parks the building's change
 * accumulator, disables unrelated comparison toys and blocks notifications. ComputeResiduals with
 * finalEvaluation set undoes this through RestorePreRelationshipFitStatus and then propagates the
 * instrument move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Threading;
using GARSALIA.Logging;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Optimization;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// The class is serializable, but bld, parentAlign, weightDictionary, instCoupler and
    /// deferredActions are marked NonSerialized, so they hold only per-run state that
    /// PerformAlignment sets again on each call.
    /// </summary>
    [Serializable]
    public class AlignmentRelationship : AlignmentBehavior, IResidualComputationTrigger
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlignmentRelationship");

        public override string DescriptiveName => Strings.Relationship_Alignment;
        /// <summary>
        /// This is null whenever Settings holds some other settings type, so callers read it with
        /// ?. and PostDeserialize replaces such settings with a default instance.
        /// </summary>
        public AlignmentRelationshipSettings TypedSettings => Settings as AlignmentRelationshipSettings;

        public AlignmentRelationship()
        {
            Settings = new AlignmentRelationshipSettings();
        }

        //==========================

        private List<ResidualContributorSummary> relationshipResults;

        /// <summary>
        /// All reads and writes of results go through this thread-safe list; the plain
        /// relationshipResults list above is read only by PostDeserialize, to seed this list when
        /// it comes back null.
        /// </summary>
        private GarsaliaThreadSafeList<ResidualContributorSummary> relationshipResultsThreadSafe =
            new GarsaliaThreadSafeList<ResidualContributorSummary>();
        public GarsaliaThreadSafeList<ResidualContributorSummary> RelationshipResults
        {
            get { return relationshipResultsThreadSafe; }
            private set { relationshipResultsThreadSafe = value; }
        }

        /// <summary>
        /// Matching uses CubbyToyPair.IsEqual and returns the first hit, or null when nothing
        /// matches or the list is null.
        /// </summary>
        private ResidualContributorSummary FindSummary(CubbyToyPair pair)
        {
            return RelationshipResults?.FirstOrDefault(residualContributorSummary =>
                residualContributorSummary.ResidualCubbyToyPair.IsEqual(pair));
        }

        /// <summary>
        /// Returns true only when a new summary was appended, so the caller knows to raise a
        /// cosmetic change. It returns false when the pair already has a summary or its toy is not
        /// IResiduals. The weight comes from GetWeight, so it falls back to a default
        /// WeightToyLinearAngular when this run's weightDictionary has no entry for the toy.
        /// </summary>
        private bool AddSummaryIfMissing(CubbyToyPair pair)
        {
            if (FindSummary(pair) == null)
            {
                var ires = pair.toy as IResiduals;
                if (ires == null)
                    return false;
                var wDup = GetWeight(ires).MakeCopy();

                var res = new ResidualContributorSummary(pair) { WeightUsed = wDup };
                if (RelationshipResults == null)
                    RelationshipResults = new GarsaliaThreadSafeList<ResidualContributorSummary>();
                RelationshipResults.Add(res);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops every summary whose pair is absent from pairs and reports whether anything was
        /// removed. The index is stepped back after RemoveAt so the element that shifted into slot
        /// i is examined next. For example, with results [A,B,C] and pairs [C]: A is removed at
        /// i=0, B moves to slot 0 and is removed on the next pass, and C is kept.
        /// </summary>
        private bool RemoveUnneededSummaries(List<CubbyToyPair> pairs)
        {
            if (RelationshipResults == null)
                return false;
            bool changed = false;
            for (int i = 0; i < RelationshipResults.Count; i++)
            {
                var result = RelationshipResults[i];
                if (!pairs.Any(r => r.IsEqual(result.ResidualCubbyToyPair)))
                {
                    RelationshipResults.RemoveAt(i--);
                    changed = true;
                }
            }
            return changed;
        }

        //===========================
        public FitResults RelationshipLinearResults { get; set; }
        public FitResults RelationshipAngularResults { get; set; }
        /// <summary>
        /// Set from SystemSolver.RobustnessFactor after a solve, forced to 1 when the Hooke-Jeeves
        /// direct search solver is used, and reset to 0 by ClearResults.
        /// </summary>
        public double RelationshipFitRobustnessFactor { get; set; } //1 or less.  For measuring output redundancy.  Less than 1 means error fed back into the X (degrees of freedom) more than the E (equations) in some subtle way.  1 is good, it means all of the error was justifily accounted for in the error metric.

        /// <summary>
        /// PerformAlignment sets Unknown when there is no data or no fit space, and SolverFailed
        /// when Solve returns false. Otherwise it picks from the actual system size, and
        /// RedundancyDetected can replace that choice when the robustness factor is below
        /// tolerance.
        /// </summary>
        public enum ConstraintSituation { Unknown, UnderConstrained, ExactlyConstrained, OverConstrained, RedundancyDetected, SolverFailed }
        public ConstraintSituation LastConstraintSituation { get; set; }

        public override void MakeInputContainers(Alignment align)
        {
            // GetResidualsWithCubbies reads from the container with this same purpose code, so it
            // must exist before any relationships can be found.
            align.GetPrescribedChildsToyOrAdd(ToyContainerEct.PurposeCode.Alignment_Relationship_Input);
        }

        //===========================

        public override (NScalingTransform newTransform, bool shouldAdjustInstrument) PerformAlignment(Alignment align, CancellationTokenSource cancelToken)
        {
            // Stored for ComputeResiduals and PrepareToBeginRelationshipFit, which both need the
            // alignment outside this call.
            parentAlign = align;

            // An inactive alignment still refreshes its summaries below, but returns before any
            // fitting.
            bool activelyComputed = align.Active;

            bool useGuess = true;

            // With this flag false, deferred actions are always prepared and a solver always runs
            // after the guess.
            bool stitchingMoreOrLess = false;
            if (stitchingMoreOrLess)
                useGuess = true;

            // The building is kept in a field for ComputeResiduals and the prepare/restore
            // helpers. A missing building aborts before any results are touched.
            bld = align.GetMetrologyBuilding();
            if (bld == null)
                return (null, false);

            Instrument inst = null;
            List<CubbyToyPair> residualsWithCubbies = null;
            // The instrument and the pair list are read together under a lock on align. The same
            // lock is taken again after the solve to compare pair lists.
            lock (align)
            {
                inst = align.GetInstrument();
                residualsWithCubbies = GetResidualsWithCubbies(align);
            }
            // A toy that is not IResiduals becomes a null entry here through the as cast.
            var residuals = residualsWithCubbies
                ?.Select(residualsWithCubby => residualsWithCubby.toy as IResiduals)
                .ToList(); //explicit cast needed due to 'type inference failure'

            // With no instrument or no relationships, the summaries are emptied, the reason is set
            // to insufficient data, and a cosmetic change is raised so views refresh.
            if (inst == null || residuals == null || residuals.Count < 1)
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);

                RelationshipResults.Clear();

                LastConstraintSituation = ConstraintSituation.Unknown;
                bld.OnToyCosmeticChange(align);

                return (null, false);
            }

            //---------------
            var residualsWeights = new Dictionary<IResiduals, IResidualsWeights>();
            // Rebuilt on every run. A pair whose cubby has no WeightToyLinearAngular child gets no
            // entry, and GetWeight then falls back to a default weight. Dictionary.Add throws if
            // the same residual toy appears in two pairs that both carry a weight.
            this.weightDictionary = new Dictionary<IResiduals, WeightToyLinearAngular>();

            bool summaryChanged = false;
            foreach (var ct in residualsWithCubbies)
            {
                if (ct.cubby.GetSpecificSingleChild<WeightToyLinearAngular>() is WeightToyLinearAngular w)
                {
                    weightDictionary.Add(ct.toy as IResiduals, w);
                    residualsWeights.Add(ct.toy as IResiduals, w);
                }
                if (AddSummaryIfMissing(ct))
                    summaryChanged = true;
            }

            // Summaries for pairs that have left the input container are dropped. A single
            // cosmetic change is raised only if summaries were added or removed.
            if (RemoveUnneededSummaries(residualsWithCubbies))
                summaryChanged = true;
            if (summaryChanged)
                bld.OnToyCosmeticChange(align);

            if (!activelyComputed)
                return (null, false);

            // x0 comes from an identity transform, and SetFromXVariables resets DeltaTrans, so the
            // guess and solve measure their change from the instrument's current placement.
            instCoupler = new InstrumentVariableCoupler(inst);
            var fitter = new FitVariablesToResiduals(new List<IVariables> { instCoupler }, residuals, this);
            fitter.WeightDictionary = residualsWeights;

            var x0 = instCoupler.GetXVariables(new NScalingTransform());
            instCoupler.SetFromXVariables(x0); //Sets Delta Trans to Identity.

            // The sizes are stored in fields and decide below whether a fit is possible at all.
            fitter.GetSystemSize(out systemSizeVar, out systemSizeEq);
            logger.Debug($"System size:  Variables {systemSizeVar}, Equations {systemSizeEq}");

            NScalingTransform returnTrans = null;
            // With zero variables or zero equations the fit is skipped, returnTrans stays null,
            // and the summaries below keep IsValid as constructed, because it is only set inside
            // the fitSpaceKnown branch.
            bool fitSpaceKnown = systemSizeVar >= 1 && systemSizeEq >= 1;
            if (fitSpaceKnown)
            {
                double[] e_at_x0 = new double[systemSizeEq];
                if (!stitchingMoreOrLess)
                    deferredActions = PrepareToBeginRelationshipFit(residuals);

                fitter.EvaluateSystem(e_at_x0, false, cancelToken);
                
                // This baseline RMS is the value a guess must beat in Guess to be kept.
                initialSystemRMS = e_at_x0.RMS();

                if (fitter.ResidualContributorReturnedNullInLastEvaluation())
                {
                    logger.Warn("Alignment proceeding with some invalid relationships....");
                    align.LastAlignmentWasApproximate = true;
                }
                else
                    align.LastAlignmentWasApproximate = false;

                // Guess leaves the coupler at the winning candidate, or at identity, so the solver
                // starts from that point.
                if (useGuess)
                    Guess(instCoupler, residuals, fitter);

                if (!stitchingMoreOrLess)
                {
                    SystemSolverBase solver = null;
                    // The settings choose direct search; otherwise SystemSolver is used, which is
                    // also the only solver that reports a robustness factor.
                    if (TypedSettings?.UseDirectSearch ?? false)
                        solver = new SystemSolverHookeJeeves(fitter);
                    else
                        solver = new SystemSolver(fitter);

                    bool solverSucceeded = solver.Solve(cancelToken);
                    // Nulled after Solve, so a later ComputeResiduals(true) finds no deferrals and
                    // only clears the building's in-progress flag.
                    deferredActions = null;
                    // On failure the summaries keep their entries but ClearResults marks each one
                    // invalid, and no transform is returned.
                    if (!solverSucceeded)
                    {
                        align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Failed_to_compute_alignment);

                        ClearResults();

                        LastConstraintSituation = ConstraintSituation.SolverFailed;

                        return (null, false);
                    }

                    // Classification by actual system size: for example, 8 gives OverConstrained,
                    // 6 gives ExactlyConstrained and 5 gives UnderConstrained.
                    var ears = fitter.GetActualSystemSize();
                    //Computing using SVD: if sys size is 7, then we don't know all 6 constraints, but only because one constraint was redundant.
                    if (ears > 6)
                        LastConstraintSituation = ConstraintSituation.OverConstrained;
                    else if (ears == 6)
                        LastConstraintSituation = ConstraintSituation.ExactlyConstrained;
                    else
                        LastConstraintSituation = ConstraintSituation.UnderConstrained;

                    //robustness factor: 
                    if (solver is SystemSolver sys)
                    {
                        this.RelationshipFitRobustnessFactor = sys.RobustnessFactor;
                        // A robustness factor below 1e-10 on a system that is not
                        // under-constrained is reported as RedundancyDetected instead.
                        if ((LastConstraintSituation != ConstraintSituation.UnderConstrained) && sys.RobustnessFactor < robustnessFactorTolerance)
                            LastConstraintSituation = ConstraintSituation.RedundancyDetected;
                    }
                    else
                        this.RelationshipFitRobustnessFactor = 1;
                }

                // The returned transform is the coupler's DeltaTrans after the solve, which is
                // relative to the instrument's position at the start of the fit.
                returnTrans = instCoupler.DeltaTrans.MakeCopy();
                logger.Info($"ALIGNMENT resulting transform: {returnTrans}");
                logger.Info($"  ROBUSTNESS factor = {RelationshipFitRobustnessFactor}");
            }

            //---------------

            RelationshipResults.Clear();

            // Summaries are rebuilt from scratch after the fit, in the current pair order, each
            // with the weight used in this run.
            var linearErrorsAll = new List<double>();
            var angularErrorsAll = new List<double>();

            foreach (var ct in residualsWithCubbies)
            {
                var resid = ct.toy as IResiduals;

                var wDup = GetWeight(resid).MakeCopy();

                var res = new ResidualContributorSummary(ct)
                {
                    WeightUsed = wDup
                };

                // For example, weights of linear 1, angular 0 and overall 1 give linear statistics
                // only. Any overall weight of 0 suppresses both kinds, whatever the linear and
                // angular values are.
                bool wantLinear = wDup.LinearWeight != 0;
                bool wantAngular = wDup.AngularWeight != 0;
                if (wDup.OverallWeight == 0)
                    wantLinear = wantAngular = false;

                if (fitSpaceKnown)
                {
                    res.IsValid = true;

                    double[] linearErrors = null;
                    double[] angularErrors = null;
                    var sepResID = resid as IResidualsLinearAndAngular;
                    // Residuals that separate linear from angular errors supply both arrays.
                    // Otherwise the whole GetEResiduals vector is treated as linear, and the
                    // angular array stays null.
                    var eLinAna = sepResID?.GetLinearAndAngularErrors();
                    if (eLinAna != null)
                    {
                        linearErrors = eLinAna.Item1;
                        angularErrors = eLinAna.Item2;
                    }
                    else
                        linearErrors = resid?.GetEResiduals(wDup);

                    // A summary statistic is null when its component is not wanted, even if errors
                    // for it were returned.
                    res.SummaryResultsLinear = wantLinear ? new FitResults(linearErrors) : null;
                    res.SummaryResultsAngular = wantAngular ? new FitResults(angularErrors) : null;

                    if ((linearErrors != null) && wantLinear)
                        linearErrorsAll.AddRange(linearErrors);
                    if ((angularErrors != null) && wantAngular)
                        angularErrorsAll.AddRange(angularErrors);

                    //If absolutely no errors were returned:
                    if (((linearErrors?.Length ?? 0) + (angularErrors?.Length ?? 0)) < 1)
                        res.IsValid = false;

                }

                RelationshipResults.Add(res);

                logger.Info(res.ToString());
            }

            // The overall statistics pool the wanted errors from all pairs, and each is null when
            // its pool is empty.
            RelationshipLinearResults = linearErrorsAll.Count < 1 ? null : new FitResults(linearErrorsAll);
            RelationshipAngularResults = angularErrorsAll.Count < 1 ? null : new FitResults(angularErrorsAll);

            logger.Info($"Overall Linear: {RelationshipLinearResults}, Overall Angular: {RelationshipAngularResults}");

            if (!fitSpaceKnown)
                LastConstraintSituation = ConstraintSituation.Unknown;

            // The pairs are read again after the solve. If their count, order or identity changed
            // during the fit, align is queued in the building's change accumulator so it is
            // aligned again.
            bool structureChanged = false;
            List<CubbyToyPair> residualsWithCubbies2 = null;
            lock (align)
            {
                residualsWithCubbies2 = GetResidualsWithCubbies(align);
            }
            if (residualsWithCubbies2 != null)
            {
                if (!DoListsMatch(residualsWithCubbies, residualsWithCubbies2))
                    structureChanged = true;
            }

            if (structureChanged)
            {
                logger.Error("RELATIONSHIPS don't match after solve!  Need to refit.");
                bld.AddItemToChangeAccumulator(align);
            }

            // The second item is false on every path through this method.
            return (returnTrans, false);
        }

        /// <summary>
        /// Summary entries are kept but flagged invalid, the overall statistics are cleared, and
        /// robustness is set to 0.
        /// </summary>
        private void ClearResults()
        {
            if (RelationshipResults != null)
            {
                foreach (var a in RelationshipResults)
                {
                    a.IsValid = false;
                }
            }
            RelationshipLinearResults = null;
            RelationshipAngularResults = null;
            RelationshipFitRobustnessFactor = 0;
        }


        /// <summary>
        /// Returns null when the relationship input container does not exist, which
        /// PerformAlignment treats as no data.
        /// </summary>
        private List<CubbyToyPair> GetResidualsWithCubbies(Alignment align)
        {
            var residualsInput = align.GetPrescribedChildsToy(ToyContainerEct.PurposeCode.Alignment_Relationship_Input);
            return residualsInput?.GetSpecificChildToysAndDrillContainersForCubbyToyPairs<IResiduals>();
        }

        /// <summary>
        /// Compare types and order
        /// </summary>
        private static bool DoListsMatch(List<CubbyToyPair> pairs1, List<CubbyToyPair> pairs2)
        {
            // A null list counts as a mismatch. Pairs are compared by position, so the same pairs
            // in a different order do not match.
            if (pairs1 == null || pairs2 == null)
                return false;
            if (pairs1.Count != pairs2.Count)
                return false;
            return !pairs1.Where((t, i) => !t.IsEqual(pairs2[i])).Any();
        }

        //----------------
        public void ComputeResiduals(bool finalEvaluation = false)
        {
            // Does nothing until PerformAlignment has stored a building.
            if (bld == null)
                return;

            CancellationTokenSource parentRecomputeToken = null;

            // On the final evaluation the accumulator, the disabled comparisons and the blocked
            // notifications are restored first, so the propagation below reaches them normally.
            if (finalEvaluation)
                RestorePreRelationshipFitStatus(deferredActions);

            // Propagation uses a fresh change accumulator and no cancellation token.
            var dirtSweep = new DirtSweeper(bld, new BuildingChangeAccumulator(), parentRecomputeToken);

            // The spawned change carries the instrument's world-space delta since its last
            // position, the coupled instrument, and the parent alignment as a one-item list.
            var scitd = new SpawnedChangeInstrumentTransform(instCoupler.GetInstrumentDeltaTransInWorldFromLastPosition(),
                instCoupler.InstrumentCoupled, parentAlign.YieldList<Toy>(), false);

            dirtSweep.AddressSpawnedChanges(new List<SpawnedChange>() { scitd });
        }


        //============================================================================
        bool Guess(InstrumentVariableCoupler instCoupler, IList<IResiduals> features, FitVariablesToResiduals fitter)
        {
            // Builds candidate transforms from the valid construction features, evaluates each
            // one, and keeps the one whose RMS is strictly below initialSystemRMS.
            var inventory = InventoryGuessableFeatureComponents(features);

            var guesses = GuessUsingDirectionsAndOrigin(inventory);
            guesses.Append(GuessUsingOrigins(inventory));

            if (guesses.Count < 1)
                return false;

            // The starting choice is identity at the baseline RMS, so a guess must be strictly
            // better than the unmoved instrument to win.
            var choiceSoFar = new Tuple<NTransform, double>(new NTransform(), initialSystemRMS);
            bool updatedChoice = true;
            // EvaluateGuess leaves the coupler set to whichever guess it evaluated last, and
            // updatedChoice reflects only that last guess. For example, with a baseline of 4 and
            // guesses at RMS 3 then 5, the first guess is chosen, updatedChoice ends false, and
            // the chosen guess is evaluated again below.
            foreach (var guess in guesses)
            {
                var e = EvaluateGuess(guess, instCoupler, fitter);
                if (e < choiceSoFar.Item2)
                {
                    choiceSoFar = new Tuple<NTransform, double>(guess, e);
                    updatedChoice = true;
                }
                else
                    updatedChoice = false;
            }

            // Re-evaluating here puts the coupler back on the chosen transform, or on identity
            // when no guess won.
            if (!updatedChoice)
                EvaluateGuess(choiceSoFar.Item1, instCoupler, fitter);

            // An identity choice means no guess beat the baseline, and the coupler has already
            // been reset to identity.
            if (choiceSoFar.Item1.IsIdentity())
            {
                logger.Debug("guesses no better than initial condition!! Guess ignored.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the coupler from the candidate and returns the RMS of the whole equation vector.
        /// This changes the coupler's state as a side effect.
        /// </summary>
        private static double EvaluateGuess(NTransform guessDelta, InstrumentVariableCoupler instCoupler, FitVariablesToResiduals fitter)
        {
            var x = instCoupler.GetXVariables(guessDelta.ToScalingTransform());
            instCoupler.SetFromXVariables(x);
            fitter.GetSystemSize(out var sizeX, out var sizeE);
            var e = new double[sizeE];
            fitter.EvaluateSystem(e, false, null);
            var rms = e.RMS();
            logger.Debug($"Evaluate guess: RMS {rms} for transform: {guessDelta}");
            return rms;
        }

        /// <summary>
        /// Builds frames from the most nearly perpendicular pair of directions plus an origin pair,
        /// and combines each nominal frame with ! of its actual frame. Only the nominal axes are
        /// reversed in the variants. When both sides of the first or second direction report
        /// HasSignedDirection, the matching loop stops after its first pass. So unsigned directions
        /// give 4 candidates, and a signed second direction gives 2.
        /// </summary>
        private List<NTransform> GuessUsingDirectionsAndOrigin(IList<FeatureGuessSet> sets)
        {
            var trans = new List<NTransform>();

            var best2Directions = Find2DirectionsWithBestApex(sets);
            if (best2Directions == null)
                return trans;

            var origins = FindBestOrigin(sets);
            if (origins == null)
                return trans;

            for (int xReverser = 0; xReverser < 2; xReverser++)
            {
                var xAxisNom = best2Directions.Item1.nominal.direction.MakeCopy();
                var xAxisAct = best2Directions.Item1.actual.direction.MakeCopy();
                if (xReverser == 1)
                {
                    xAxisNom.Reverse();
                }
                for (int yReverser = 0; yReverser < 2; yReverser++)
                {
                    var yAxisNom = best2Directions.Item2.nominal.direction.MakeCopy();
                    var yAxisAct = best2Directions.Item2.actual.direction.MakeCopy();
                    if (yReverser == 1)
                    {
                        yAxisNom.Reverse();
                    }

                    var nominalFrame = new NTransform();
                    nominalFrame.SetRotationXAxisYAxis(xAxisNom, yAxisNom);
                    nominalFrame.SetTranslation(origins.Item1);

                    var actualFrame = new NTransform();
                    actualFrame.SetRotationXAxisYAxis(xAxisAct, yAxisAct);
                    actualFrame.SetTranslation(origins.Item2);

                    var actNom = nominalFrame * (!actualFrame);
                    trans.Add(actNom);

                    if (best2Directions.Item2.nominal.HasSignedDirection() && best2Directions.Item2.actual.HasSignedDirection())
                        break;
                }
                if (best2Directions.Item1.nominal.HasSignedDirection() && best2Directions.Item1.actual.HasSignedDirection())
                    break;
            }

            logger.Debug($"Guess dir and origin supplied {trans.Count}");

            return trans;
        }

        /// <summary>
        /// Runs two point-to-point fits with scale held fixed: one over reducible points and one
        /// over positions. Each needs at least 3 correspondences and a successful RunFit, so 0 to 2
        /// transforms come back.
        /// </summary>
        private List<NTransform> GuessUsingOrigins(IList<FeatureGuessSet> sets)
        {
            var trans = new List<NTransform>();

            var pfitReducible = new BestFitPointsToPoints() { varyScale = false };
            foreach (var featureGuessSet in sets)
            {
                if (featureGuessSet.nominal.HasReduciblePoint() && featureGuessSet.actual.HasReduciblePoint())
                {
                    var bfp = new BestFitPoint(featureGuessSet.nominal.reduciblePoint, featureGuessSet.actual.reduciblePoint);
                    pfitReducible.points.Add(bfp);
                }
            }
            if (pfitReducible.points.Count >= 3)
            {
                pfitReducible.Guess();
                if (pfitReducible.RunFit(null))
                {
                    logger.Debug($"Guess reducible point BFT result: {pfitReducible.GetStatistics(false)}, trans = {pfitReducible.trans}");
                    trans.Add(pfitReducible.trans.ToNonScalingTransform());
                }
            }

            var pfitPositions = new BestFitPointsToPoints() { varyScale = false };
            foreach (var featureGuessSet in sets)
            {
                if (featureGuessSet.nominal.HasPosition() && featureGuessSet.actual.HasPosition())
                {
                    var bfp = new BestFitPoint(featureGuessSet.nominal.position, featureGuessSet.actual.position);
                    pfitPositions.points.Add(bfp);
                }
            }
            if (pfitPositions.points.Count >= 3)
            {
                pfitPositions.Guess();
                if (pfitPositions.RunFit(null))
                {
                    logger.Debug($"Guess position BFT result: {pfitPositions.GetStatistics(false)}, trans = {pfitPositions.trans}");
                    trans.Add(pfitPositions.trans.ToNonScalingTransform());
                }
            }

            logger.Debug($"Guess fitting origins supplied {trans.Count}");

            return trans;
        }

        /// <summary>
        /// Returns the pair of directions closest to perpendicular. Item3 contains their angular deviation from 90 degrees.
        /// </summary>
        private Tuple<FeatureGuessSet, FeatureGuessSet, double> Find2DirectionsWithBestApex(IList<FeatureGuessSet> sets)
        {
            // The starting deviation of 360 is a sentinel, so the first pair with directions on
            // both sides always replaces it. Only the nominal directions are compared, and the
            // strict < keeps the earlier pair on ties. For example, deviations of 10 and then 5
            // select the second pair.
            var dirs = new Tuple<FeatureGuessSet, FeatureGuessSet, double>(null, null, 360);

            for (int i = 0; i < sets.Count - 1; i++)
            {
                var set1 = sets[i];
                if (!set1.nominal.HasDirection() || !set1.actual.HasDirection())
                    continue;
                for (int j = i + 1; j < sets.Count; j++)
                {
                    var set2 = sets[j];
                    if (!set2.nominal.HasDirection() || !set2.actual.HasDirection())
                        continue;

                    double angularDeviationBeyondOrtho = AngleBeyondOrthonormality(set1.nominal.direction, set2.nominal.direction);
                    if (angularDeviationBeyondOrtho < dirs.Item3)
                        dirs = new Tuple<FeatureGuessSet, FeatureGuessSet, double>(set1, set2, angularDeviationBeyondOrtho);
                }
            }
            if (dirs.Item1 != null && dirs.Item2 != null)
                return dirs;
            return null;
        }

        /// <summary>
        /// Origin sources are tried in order: the first feature with reducible points on both
        /// sides; then the intersection of the first three planes, if both intersections succeed;
        /// then the averages of all paired positions. Returns null if none of these apply.
        /// </summary>
        private Tuple<NVector, NVector> FindBestOrigin(IList<FeatureGuessSet> sets)
        {
            foreach (var featureGuessSet in sets)
            {
                if (featureGuessSet.nominal.HasReduciblePoint() && featureGuessSet.actual.HasReduciblePoint())
                    return new Tuple<NVector, NVector>(featureGuessSet.nominal.reduciblePoint, featureGuessSet.actual.reduciblePoint);
            }

            var planes = sets.Where(fgs => ((fgs.nominal.createdFrom is PlaneToy) && (fgs.actual.createdFrom is PlaneToy))).ToList();
            if (planes.Count >= 3)
            {
                string errMsg;
                var resultNominal = PointFactory.MakePoint(((planes[0].nominal.createdFrom as PlaneToy).BoundedPlaneGeom), ((planes[1].nominal.createdFrom as PlaneToy).BoundedPlaneGeom), ((planes[2].nominal.createdFrom as PlaneToy).BoundedPlaneGeom), out NVector intersectionNominal, out errMsg);
                var resultActual = PointFactory.MakePoint(((planes[0].actual.createdFrom as PlaneToy).BoundedPlaneGeom), ((planes[1].actual.createdFrom as PlaneToy).BoundedPlaneGeom), ((planes[2].actual.createdFrom as PlaneToy).BoundedPlaneGeom), out NVector intersectionActual, out errMsg);
                if (resultNominal && resultActual)
                {
                    return new Tuple<NVector, NVector>(intersectionNominal, intersectionActual);
                }
            }

            var maybeBfp = new List<NVector>();
            var maybeBfp2 = new List<NVector>();
            foreach (var featureGuessSet in sets)
            {
                if (featureGuessSet.nominal.HasPosition() && featureGuessSet.actual.HasPosition())
                {
                    maybeBfp.Add(featureGuessSet.nominal.position);
                    maybeBfp2.Add(featureGuessSet.actual.position);
                }
            }
            if (maybeBfp.Count < 1)
                return null;

            var origin1 = maybeBfp.Avg();
            var origin2 = maybeBfp2.Avg();
            return new Tuple<NVector, NVector>(origin1, origin2);
        }

        /// <summary>
        /// Example: an angle of 85 gives 5, and an angle of 100 gives 10.
        /// </summary>
        private static double AngleBeyondOrthonormality(NUnitVector v1, NUnitVector v2)
        {
            return Math.Abs(v1.AngleBetweenIgnoreSign(v2) - 90);
        }

        /// <summary>
        /// Only Construction features contribute, and only when both the nominal and the actual
        /// physical toy exist. Invalid ones are logged and skipped, so the result can be empty.
        /// </summary>
        private static List<FeatureGuessSet> InventoryGuessableFeatureComponents(IList<IResiduals> features)
        {
            var guessSets = new List<FeatureGuessSet>();
            foreach (var feature in features)
            {
                var inv = new FeatureGuessSet();

                if (feature is Construction cns)
                {
                    var nominalToy = cns.GetNominal();
                    var actualToy = cns.GetActualPhysicalToy();
                    if (nominalToy != null && actualToy != null)
                    {
                        if (nominalToy?.Valid == true && actualToy?.Valid == true)
                        {
                            inv.nominal.Set(nominalToy);
                            inv.actual.Set(actualToy);
                            guessSets.Add(inv);
                        }
                        else
                            logger.Warn($"Skipping feature '{cns}' because a part of it is invalid.");
                    }
                }
            }
            return guessSets;
        }

        //----

        public class FeatureGuessSet
        {
            public FeatureGuessDerivatives nominal = new FeatureGuessDerivatives();
            public FeatureGuessDerivatives actual = new FeatureGuessDerivatives();
        }

        public class FeatureGuessDerivatives
        {
            public NVector reduciblePoint;
            public NUnitVector direction;
            /// <summary>
            /// For things like Planes, the direction is not signed. Set this true for things like planes.
            /// </summary>
            public bool directionHasMeaningfulSign;
            public Ray ray;
            public NVector position;
            public PhysicalToy createdFrom;

            /// <summary>
            /// Position is left null for lines and planes, so they never feed position fits or
            /// averaged origins. The signed-direction flag is set true only for PlaneToy.
            /// </summary>
            public void Set(PhysicalToy obj)
            {
                if (obj is IPointReducible rpt)
                    reduciblePoint = rpt.GetReduciblePoint();
                if (obj is IDirection dir)
                    direction = dir.GetDirection();
                if (obj is IRay ray)
                    this.ray = ray.GetRay();
                if (obj is LineToy || obj is PlaneToy)
                    position = null; // if you use position from line/plane/etc, then spawn toy needs to be constructed out of the data within this call, not out of the data within the passed in toy reference.
                else
                    position = obj.GetPosition();

                if (obj is PlaneToy)
                    directionHasMeaningfulSign = true;
                else
                    directionHasMeaningfulSign = false;

                createdFrom = obj;
            }

            public bool HasDirection()
            {
                return (direction != null);
            }

            public bool HasSignedDirection()
            {
                return directionHasMeaningfulSign && HasDirection();
            }

            public bool HasReduciblePoint()
            {
                return (reduciblePoint != null);
            }

            public bool HasPosition()
            {
                return (position != null);
            }
        }

        //---------------------------------

        [NonSerialized] MetrologyBuilding bld;
        [NonSerialized] Alignment parentAlign;
        [NonSerialized] Dictionary<IResiduals, WeightToyLinearAngular> weightDictionary;

        [NonSerialized] InstrumentVariableCoupler instCoupler;

        /// <summary>
        /// Robustness factors below this value mark a non-under-constrained fit as
        /// RedundancyDetected.
        /// </summary>
        const double robustnessFactorTolerance = 0.0000000001;

        /// <summary>
        /// Returns a default weight when there is no dictionary yet or the toy has no entry.
        /// </summary>
        WeightToyLinearAngular GetWeight(IResiduals resid)
        {
            WeightToyLinearAngular w = null;
            weightDictionary?.TryGetValue(resid, out w);
            return w ?? new WeightToyLinearAngular();
        }

        //---------------------------------
        double initialSystemRMS;

        /// <summary>
        /// Filled by GetSystemSize in PerformAlignment; systemSizeEq sizes the first evaluation
        /// vector.
        /// </summary>
        int systemSizeEq;
        int systemSizeVar;

        //---------------------------------

        [NonSerialized] DeferredActions deferredActions;
        /// <summary>
        /// Holds what PrepareToBeginRelationshipFit changed, so RestorePreRelationshipFitStatus can
        /// undo exactly those changes.
        /// </summary>
        class DeferredActions
        {
            public BuildingChangeAccumulator accumulatorBefore;
            public readonly List<IFreezable> disabledComputables = new List<IFreezable>();
            public List<Thing> notificationsBlocked;
        }

        /// <summary>
        /// Parks the current change accumulator and clears it, then turns off each actively
        /// computed ComparisonToy outside the fit, recording only those so only they are turned
        /// back on. It blocks notifications for the instrument's dependents that are IComputable or
        /// IDirtManagement, and finally sets the in-progress flag.
        /// </summary>
        DeferredActions PrepareToBeginRelationshipFit(IList<IResiduals> residualsInFit)
        {
            var daFalcon = new DeferredActions();

            daFalcon.accumulatorBefore = bld.GetChangeAccumulatorAndClear();

            var computablesToDisable = bld.Root.GetSpecificDescendentToys<ComparisonToy>()
                .Where(t => !residualsInFit.Contains(t));
            foreach (var computable in computablesToDisable)
            {
                if (computable.ActivelyComputed)
                {
                    computable.ActivelyComputed = false;
                    daFalcon.disabledComputables.Add(computable);
                }
            }

            var activeThings = parentAlign.GetInstrument().GetEveryoneWhoMightDependOnMe()
                .Where(t => (t is IComputable || t is IDirtManagement))
                .Distinct().ToList();
            daFalcon.notificationsBlocked = activeThings;
            bld.NotificationsToBlock.UnionWith(activeThings);

            bld.RelationshipAlignmentInProgress = true;

            return daFalcon;
        }

        /// <summary>
        /// Reverses PrepareToBeginRelationshipFit. With null deferrals it still clears the
        /// building's in-progress flag.
        /// </summary>
        void RestorePreRelationshipFitStatus(DeferredActions deferrals)
        { 
            if (deferrals != null)
            {
                bld.SetChangeAccumulator(deferrals.accumulatorBefore);

                foreach (var computable in deferrals.disabledComputables)
                    computable.ActivelyComputed = true;

                bld.NotificationsToBlock.ExceptWith(deferrals.notificationsBlocked);
            }

            bld.RelationshipAlignmentInProgress = false;
        }

        /// <summary>
        /// After deserialization, settings of the wrong type are replaced with defaults, and the
        /// thread-safe result list is rebuilt from the plain list when it is missing.
        /// </summary>
        public override void PostDeserialize(Alignment align)
        {
            base.PostDeserialize(align);

            if (TypedSettings == null)
            {
                Settings = new AlignmentRelationshipSettings();
            }

            if (relationshipResultsThreadSafe == null)
            {
                this.relationshipResultsThreadSafe =
                    this.relationshipResults == null
                        ? new GarsaliaThreadSafeList<ResidualContributorSummary>()
                        : new GarsaliaThreadSafeList<ResidualContributorSummary>(this.relationshipResults);
            }
        }

    }
}
