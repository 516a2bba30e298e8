/*
 * Computes a best-fit transform that maps measured actual points onto nominal points, and records
 * which points were paired and how far each one was off. PerformAlignment collects weighted
 * nominals and checks that all actuals come from the aligned instrument and no nominal does. It
 * then pairs points by name, trying an approximate fit when only one or two pairs exist. Otherwise
 * it tries name pairing widened by proximity, then inter-point distances, then the three farthest
 * points, and fits the first pairing that passes. Results go to align.LastErrorSet,
 * BestFitResults, FitPairs and errorVectors, with placeholder entries for nominals left out of the
 * fit.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class AlignmentBestFit : AlignmentBehavior
    {
        public override string DescriptiveName
        {
            get { return Strings.Best_Fit_to_Points_Alignment; }
        }
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlignmentBestFit");
        /// <summary>
        /// Cleared at the start of every PerformAlignment call and refilled only after a full fit
        /// produces error results, so a failed or approximate alignment leaves it empty.
        /// </summary>
        public GarsaliaThreadSafeList<BestFitPairs> FitPairs = new GarsaliaThreadSafeList<BestFitPairs>();
        public AlignmentBestFit()
        {
            Settings = new AlignmentBestFitSettings();
        }
        public AlignmentBestFitSettings TypedSettings
        {
            // Returns null when Settings holds some other settings type, because of the as cast.
            get { return Settings as AlignmentBestFitSettings; }
        }
        #region tracking what theoretical and actuals were matched
        /// <summary>
        /// Holds a copy of align.LastErrorSet taken after a fit or after placeholders are added,
        /// and is restored from the alignment in PostDeserialize when it is null.
        /// </summary>
        private ErrorSet bestFitResults;
        public ErrorSet BestFitResults
        {
            get { return bestFitResults; }
            set { bestFitResults = value; }
        }
        #endregion

        public override (NScalingTransform newTransform, bool shouldAdjustInstrument) PerformAlignment(Alignment align, CancellationTokenSource cancelToken)
        {
            // An inactive alignment clears the shown results but leaves FitPairs and errorVectors
            // as they were.
            if (!align.Active)
            {
                BestFitResults = null;
                return (null, false);
            }

            // Both lists are cleared before any early return, so every failure path below leaves
            // them empty.
            FitPairs.Clear();
            errorVectors.Clear();

            var fit = new BestFitPointsToPoints();
            var nomBucket = align.GetNominalInputBucket();
            if (nomBucket == null)
            {
                BestFitResults = null;
                return (null, false);
            }
            // Each entry pairs a nominal point toy with its cubby; this list order is the index
            // base for weightToyVectors.
            var nominalCubToys = nomBucket.GetSpecificChildToysAndDrillContainersForCubbyToyPairs<IPointReducible>();
            // An error set must exist so that placeholder entries for the nominals can be added to
            // it.
            if (align.LastErrorSet == null)
            {
                align.LastErrorSet = new ErrorSet();
            }
            // When placeholders were added, BestFitResults is refreshed from the alignment and the
            // building is notified of a cosmetic change.
            if (AddMissingNominalsToResults(nominalCubToys, align.LastErrorSet))
            {
                BestFitResults = align.LastErrorSet?.MakeCopy();
                align.GetBuilding()?.OnToyCosmeticChange(align);
            }

            // build a list of weights corresponding to the nominal points, using the weight vector if it has one, or creating a default weight if none found.
            var weightToyVectors = new List<WeightToyVector>();
            var nomPoints = new List<IPointReducible>();
            foreach (var nominalCubTipToy in nominalCubToys)
            {
                WeightToyVector weightVector = null;
                var cubbysWeightVector = nominalCubTipToy.cubby.GetSpecificSingleChild<WeightToyVector>();
                if (cubbysWeightVector != null)
                {
                    weightVector = cubbysWeightVector.MakeCopy();
                    logger.Debug($"Custom weight for {nominalCubTipToy.toy.Name}: {weightVector}");
                }
                if (weightVector == null)
                {
                    weightVector = new WeightToyVector();
                }
                weightToyVectors.Add(weightVector);
                // A zero-weight nominal keeps its slot in weightToyVectors, so indexes still line
                // up with nominalCubToys, but it is left out of nomPoints and can never be
                // matched.
                if (!weightVector.IsZero())
                {
                    nomPoints.Add(nominalCubTipToy.toy as IPointReducible);
                }
            }

            // Clears UsedInFit on the previously shown results before any new pairing is made.
            MarkAllResultsAsNotUsedInFit(BestFitResults);

            var actualBucket = align.GetActualInputBucket(false);
            if (actualBucket == null)
            {
                return (null, false);
            }
            var actualPoints = actualBucket.GetSpecificChildToysAndDrillContainers<IPointReducible>();

            // first make sure all actuals were taken with same instrument
            var alignInst = align.GetInstrument();
            // Computation stops unless the actuals resolve to one instrument that equals the
            // instrument being aligned.
            if (MetrologyBuildingToy.GetSoleInstrument(actualPoints.OfType<PhysicalToy>()) != alignInst)
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Measurements_from_different_instruments_are_not_allowed);
                logger.Error("Alignment actuals not all from the instrument being aligned!");
                return (null, false);
            }

            // now make sure nominals are independent
            if (nomPoints.Any(p => (p as PhysicalToy)?.GetSoleInstrument() == alignInst))
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Nominal_data_contains_measurements_from_the_instrument);
                logger.Error("Alignment instrument measured some items in the Reference bucket!");
                return (null, false);
            }

            #region (original comments: Try to match the theoretical to the actual points by name)
            // Index i in nominalPts is nomPoints[i], and index j in actualPts is actualPoints[j];
            // every match below relies on both orders.
            var nominalPts = nomPoints.Select(pointReducible => new PointToy { Point = pointReducible.GetReduciblePoint(), Name = (pointReducible as Toy)?.Name }).ToList();
            var actualPts = actualPoints.Select(pointReducible => new PointToy { Point = pointReducible.GetReduciblePoint(), Name = (pointReducible as Toy)?.Name }).ToList();
            bool outOfOrder;
            // Each match holds a nominal index (Item1) and an actual index (Item2). outOfOrder is
            // reported by the matcher and, further down, forces the other matching methods to run.
            var matches = BestFitPointsHelper.NameMatchPointSets(nominalPts, actualPts, out outOfOrder);
            #endregion
            #region (original comments: if we have minimal points, see if we can match them somehow)
            // With fewer than three actuals, one or two name matches get an approximate alignment.
            // If that fails, the code falls through to the full matching below.
            if (actualPts.Count < 3)
            {
                if (matches.Count == 1 || matches.Count == 2)
                {
                    var bfPoints = matches.Select(match => new BestFitPoint
                    {
                        nominal = nominalPts[match.Item1].GetNVector(),
                        actual = actualPts[match.Item2].GetNVector()
                    }).ToList();
                    if (PerformApproximateAlignment(bfPoints, out var transform, out var fitResults, out var errorSet, out var msg))
                    {
                        align.LastFitResults = fitResults;
                        align.LastAlignmentWasApproximate = true;
                        logger.Trace(msg);
                        if (bfPoints.Count < 3)
                        {
                            align.LastAlignmentWasReallyRough = true;
                        }

                        // This path returns without filling FitPairs, BestFitResults or
                        // errorVectors, so they stay empty after the clears above.
                        return (transform, true);
                    }
                }
            }
            #endregion

            // Resets the flags so that an earlier approximate result does not carry over into a
            // full fit.
            align.LastAlignmentWasReallyRough = false;
            align.LastAlignmentWasApproximate = false;

            #region try alternate methods for point matching and use whichever is best
            var success = false;
            var matchType = "";
            var autoMatch = new AutoCorrespondPointSets(nominalPts, actualPts)
            {
                varyScale = TypedSettings.VaryScale,
                tolerance = TypedSettings.AutoCorrespondMatchTolerance
            };
            // first try the matches made by name
            var bestPointResults = autoMatch.TestMatchupByBestFitting(matches);
            // A pairing is accepted only when its Rms is at most 0.25 and its robustnessFactor is
            // above 0.0001; the same limits are applied to every method below.
            if (bestPointResults != null && bestPointResults.Rms <= 0.25 && bestPointResults != null && bestPointResults.robustnessFactor > 0.0001)
            {
                success = true;
                matchType = "Name Match";
            }
            // Even a name match that fits well is discarded when the matcher reports out-of-order
            // names. This also skips the proximity widening step.
            if (outOfOrder)
            {
                success = false; // Forces trying other methods (Auto Propagation and Auto Match by Proximity)
            }

            if (success)
            {
                // The transform from the name match is used to pair further points by proximity.
                // That pairing is adopted only if it pairs more points than the name match and
                // still meets both limits.
                var transformedProximityPairs = autoMatch.MatchByTransformingThenProximity(bestPointResults.fitTransform);
                var combinedPairResults = autoMatch.TestMatchupByBestFitting(transformedProximityPairs);
                if (combinedPairResults != null && combinedPairResults.Count > bestPointResults.Count && combinedPairResults.Rms <= 0.25 && combinedPairResults.robustnessFactor > 0.0001)
                {
                    matches = transformedProximityPairs;
                    matchType = "Name Match then Proximity";
                }
            }

            // if not tested or did not succeed, try the inter point distance matching
            if (!success)
            {
                // matches is reset first, so if every method fails it stays null and the check
                // below stops the alignment.
                matches = null;
                var interPointMatches = autoMatch.MatchByInterPointDistanceThenProximity();
                var interPointMatchResults = autoMatch.TestMatchupByBestFitting(interPointMatches);
                if (interPointMatchResults != null && interPointMatchResults.Rms <= 0.25 && interPointMatchResults != null && interPointMatchResults.robustnessFactor > 0.0001)
                {
                    success = true;
                    matches = interPointMatches;
                    matchType = "Auto Match Inter-Point";
                }
            }

            // if not tested or did not succeed, try the match by 3 farthest points
            if (!success)
            {
                matches = null;
                var autoPropagationMatches = autoMatch.MatchByFarthest3PointsThenProximity();
                var propagationMatchResults = autoMatch.TestMatchupByBestFitting(autoPropagationMatches);
                if (propagationMatchResults != null && propagationMatchResults.Rms <= 0.25 && propagationMatchResults != null && propagationMatchResults.robustnessFactor > 0.0001)
                {
                    success = true;
                    matches = autoPropagationMatches;
                    matchType = "Auto Match 3 Farthest";
                }
            }

            if (matches == null)
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Unable_to_find_matching_points);
                logger.Debug("no matches - best fit failed.");
                return (null, false);
            }

            logger.Trace("Match type: " + matchType);
            #endregion

            var bfPairs = new List<BestFitPairs>();
            // go back through the matched points and create BestFitPoints for the fitter
            foreach (var match in matches)
            {
                var nomToy = nomPoints[match.Item1];
                // weightToyVectors was built in nominalCubToys order, so one index finds both.
                var nomIndex = nominalCubToys.FindIndex(nominalFeatAndCubby => nominalFeatAndCubby.toy == nomToy);
                var nomCub = nominalCubToys[nomIndex].cubby;
                var weightVector = weightToyVectors[nomIndex];

                // The weight is the component weights times the overall weight. For example, null
                // component weights with OverallWeight 2 give (2, 2, 2).
                var newPoint = new BestFitPoint
                {
                    name = nominalPts[match.Item1].Name,
                    nominal = nominalPts[match.Item1].Point,
                    actual = actualPts[match.Item2].Point,
                    actualSourceEntity = actualPoints[match.Item2],
                    actualPointEntity = actualPoints[match.Item2],
                    nominalSourceEntity = nomCub,
                    weight = (weightVector.ComponentWeights ?? new NVector(1, 1, 1)) * weightVector.OverallWeight
                };
                // track if an actual was sourced from a point in a computed feature
                var actToy = actualPoints[match.Item2] as Toy;
                // This replaces the source set in the initializer. When the actual point is the
                // output of a computable feature, that feature becomes the source, while
                // actualPointEntity keeps the point itself.
                newPoint.actualSourceEntity = actToy;
                var actComputable = actToy?.GetIComputableThatOutputsMe() as Toy;
                if (actComputable != null)
                {
                    newPoint.actualSourceEntity = actComputable;
                }
                fit.points.Add(newPoint);
                bfPairs.Add(new BestFitPairs()
                {
                    nominalToy = nomCub?.GetToy(),
                    actualToy = newPoint.actualSourceEntity as Toy
                });

            }

            // Guess must succeed before RunFit. varyScale is set between the two calls.
            if (!fit.Guess())
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                return (null, false);
            }

            fit.varyScale = TypedSettings.VaryScale;
            if (!fit.RunFit(null))
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                return (null, false);
            }

            var errors = BestFitPointsHelper.GetErrorSetFromFit(fit);
            if (errors != null)
            {
                // make up a copy of the best fit results with nominals that may match later
                var errorSet = new ErrorSet();
                // Each error is paired with fit.points at the same index, and its nominal cubby is
                // found by matching the point's nominalSourceEntity.
                for (int i = 0; i < errors.ErrorList.Count; i++)
                {
                    var aErr = errors.ErrorList[i];
                    var bftPoint = fit.points[i];
                    var nomCub = nominalCubToys.Where(nominalFeatAndCubby => nominalFeatAndCubby.cubby == bftPoint.nominalSourceEntity)
                        .Select(nominalFeatAndCubby => nominalFeatAndCubby.cubby).FirstOrDefault();

                    var vecErr = aErr as ErrorItemVec;
                    var vecBF = new ErrorItemVecBestFit()
                    {
                        Name = aErr.Name,
                        Value = aErr.Value,
                        SourceEntity = aErr.SourceEntity,
                        Delta = vecErr.Delta.MakeCopy(),
                        UsedInFit = true,
                        NominalCubby = nomCub
                    };
                    errorSet.ErrorList.Add(vecBF);
                }
                // Adds unused placeholders for every nominal not in the fit, whether it was
                // unmatched or had zero weight.
                AddMissingNominalsToResults(nominalCubToys, errorSet);
                align.LastErrorSet = errorSet;
            }
            else
            {
                align.LastErrorSet = null;
            }
            // FitPairs and the results are stored before the statistics and Rms checks, so a fit
            // rejected below still leaves them updated.
            BestFitResults = align.LastErrorSet?.MakeCopy();
            FitPairs.ReplaceWith(bfPairs);
            align.LastFitResults = fit.GetStatistics(false);
            if (align.LastFitResults == null)
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                return (null, false);
            }
            // Rejects the fit when the Rms from the statistics is above the same 0.25 limit used
            // during matching.
            if (align.LastFitResults.Rms > 0.25)
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Fit_error_too_large);
                return (null, false);
            }

            // record displacement vector group items
            var delVecItems = new List<VectorGroupItem>();
            foreach (var fitPt in fit.points)
            {
                var d = new NFreeVector(fitPt.delta);
                // Unless weights are ignored, each delta is multiplied component-wise by the
                // weight reduced through GetComponentsZeroOrOne.
                if (!fit.IgnoreWeights)
                {
                    var wv = fitPt.weight.GetComponentsZeroOrOne();
                    d = new NFreeVector(d.MultiplyComponents(wv));
                }
                // Each vector starts at the actual point moved by the fitted transform.
                var t = fit.trans * fitPt.actual;
                delVecItems.Add(new VectorGroupItem()
                {
                    Origin = t,
                    Delta = d,
                    SourceEntity = fitPt.actualSourceEntity,
                    IsDeltaPositive = true
                });
            }
            errorVectors.ReplaceWith(delVecItems);
            // The error vectors are replaced before the vector group is built from them.
            MakeVectorGroupIfNeeded(align);

            return (fit.trans.MakeCopy(), true);
        }

        public override bool OnVectorGroupOptionEnabled(Alignment align)
        {
            // Returns false and builds nothing when no error vectors exist from the last fit.
            if (errorVectors == null || !errorVectors.Any())
            {
                return false;
            }
            MakeVectorGroupIfNeeded(align);
            return true;
        }

        /// <summary>
        /// Add ErrorItemVecBestFit to display best fit error list from toys that did not match nominal cubbies
        /// as opposed to ones that did.
        /// </summary>
        /// <returns>true if changes were made to errors, false if not</returns>
        private static bool AddMissingNominalsToResults(List<CubbyToyPair> nominalCubToy, ErrorSet errors)
        {
            // Entries are compared by cubby reference, so a cubby that already has an entry is
            // never added again. A second call on the same set therefore adds nothing and returns
            // false.
            if (nominalCubToy == null || errors == null)
            {
                return false;
            }

            var changes = false;
            foreach (var nominalFeatAndCubby in nominalCubToy)
            {
                var nominalFound = false;
                foreach (var errorItem in errors.ErrorList)
                {
                    if (errorItem is ErrorItemVecBestFit bfErr && nominalFeatAndCubby.cubby == bfErr.NominalCubby)
                    {
                        nominalFound = true;
                        break;
                    }
                }

                if (!nominalFound)
                {
                    // A placeholder carries only the name and cubby, with no value or delta.
                    errors.ErrorList.Add(new ErrorItemVecBestFit()
                    {
                        Name = nominalFeatAndCubby.toy.Name,
                        UsedInFit = false,
                        NominalCubby = nominalFeatAndCubby.cubby,
                    });
                    changes = true;
                }
            }

            return changes;
        }

        private static void MarkAllResultsAsNotUsedInFit(ErrorSet errors)
        {
            if (errors == null)
            {
                return;
            }

            // Entries of any other error type are left unchanged.
            foreach (var errorItem in errors.ErrorList)
            {
                var bfErr = errorItem as ErrorItemVecBestFit;
                if (bfErr != null)
                {
                    bfErr.UsedInFit = false;
                }
            }
        }

        public override void PostDeserialize(Alignment align)
        {
            base.PostDeserialize(align);

            // Rebuilds the shown results from the alignment's last error set when none were
            // restored.
            if (BestFitResults == null)
            {
                BestFitResults = align.LastErrorSet?.MakeCopy();
            }

            // Recreates the list when it comes back null after deserialization, so Clear and
            // ReplaceWith can be called on it.
            if (FitPairs == null)
            {
                FitPairs = new GarsaliaThreadSafeList<BestFitPairs>();
            }
        }
    }

    /// <summary>
    /// Links the nominal toy to the actual source toy for one matched point; the actual may be a
    /// computed feature rather than the point itself.
    /// </summary>
    [Serializable]
    public class BestFitPairs
    {
        public Toy nominalToy;
        public Toy actualToy;
    }
}
