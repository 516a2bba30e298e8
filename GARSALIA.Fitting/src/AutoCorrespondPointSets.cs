/*
 * Finds which points of set A correspond to which points of set B and returns pairs of indices
 * into the two lists. Proximity matching pairs each A point with its nearest B point. The other
 * strategies first bring B into A's frame, using either frames built on the three farthest-apart
 * points of each set or a best fit seeded by pairs whose inter-point distances agree. They then
 * rerun proximity on a new instance that holds the mapped B points and copies this one's settings.
 * Mapping keeps B's order, so returned indices refer to the original lists, and
 * TestMatchupByBestFitting scores any matchup by fitting A as nominal to B as actual.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GARSALIA.Fitting
{
    public class AutoCorrespondPointSets
    {
        /// <summary>
        /// Passed to every best fit run here, letting the transform that maps B onto A include a
        /// scale factor.
        /// </summary>
        public bool varyScale = false;
        /// <summary>
        /// Largest nearest-neighbour distance MatchByProximity keeps; it is applied after the
        /// one-to-one resolution, and a distance equal to it is kept.
        /// </summary>
        public double tolerance = 0.25;

        /// <summary>
        /// Filled by ToList in the constructor; every index in a returned matchup is a position in
        /// these lists.
        /// </summary>
        private readonly List<INVector> setA = new List<INVector>();
        private readonly List<INVector> setB = new List<INVector>();

        /// <summary>
        /// A B distance matches an A distance when they differ by less than the larger of distanceB
        /// times this ratio and the minimum below, e.g. 200 * 0.001 = 0.2, but 20 * 0.001 = 0.02 is
        /// raised to 0.05.
        /// </summary>
        double isItDistanceMatchRatio = 0.001;
        double isItDistanceMatchMinimum = 0.05;
        /// <summary>
        /// Two A distances closer than this fraction of the newer one are ambiguous; for d = 100
        /// the window is 0.3.
        /// </summary>
        double similarPointDistanceRatio = 0.003;

        /// <summary>
        /// settingsSource lets instances built on mapped B points reuse this instance's thresholds
        /// and scale option.
        /// </summary>
        public AutoCorrespondPointSets(IEnumerable<INVector> ptsA, IEnumerable<INVector> ptsB, AutoCorrespondPointSets settingsSource = null)
        {
            setA = ptsA.ToList();
            setB = ptsB.ToList();

            if (settingsSource != null)
                SetSettings(settingsSource);
        }

        private void SetSettings(AutoCorrespondPointSets source)
        {
            tolerance = source.tolerance;
            isItDistanceMatchRatio = source.isItDistanceMatchRatio;
            isItDistanceMatchMinimum = source.isItDistanceMatchMinimum;
            similarPointDistanceRatio = source.similarPointDistanceRatio;
            varyScale = source.varyScale;
        }


        /// <summary>
        /// Greedy nearest-neighbour matching: each A point takes its closest B point, and when two
        /// A points pick the same B point only the closer keeps it, so each B index appears at most
        /// once.
        /// </summary>
        public List<Tuple<int, int>> MatchByProximity()
        {
            var matchesWithDist = new List<Tuple<int, int, double>>();

            // Either set empty yields an empty matchup.
            if (setA.Count < 1 || setB.Count < 1)
                return new List<Tuple<int, int>>();

            for (int i = 0; i < setA.Count; i++)
            {
                // Starting bound: a B point 1e6 or farther away is never chosen, leaving
                // indexSmallest at -1 and the A point unmatched.
                var smallest = 1000000.0;
                var indexSmallest = -1;

                for (int j = 0; j < setB.Count; j++)
                {
                    var d = setA[i].GetNVector().Distance(setB[j].GetNVector());
                    if (d < smallest)
                    {
                        indexSmallest = j;
                        smallest = d;
                    }
                }

                if (indexSmallest >= 0)
                {
                    var alreadyInList = false;
                    // Look for an earlier A point that claimed the same B index and replace it
                    // only if this one is strictly closer, so on a tie the earlier one stays; the
                    // displaced A point is not tried against its next nearest B point.
                    for (int k = 0; k < matchesWithDist.Count; k++)
                    {
                        var match = matchesWithDist[k];
                        if (match.Item2 == indexSmallest)
                        {
                            alreadyInList = true;
                            if (smallest < match.Item3)
                            {
                                matchesWithDist[k] = new Tuple<int, int, double>(i, indexSmallest, smallest);
                            }
                        }
                    }
                    if (!alreadyInList)
                    {
                        matchesWithDist.Add(new Tuple<int, int, double>(i, indexSmallest, smallest));
                    }
                }
            }
            return matchesWithDist.Where(match => (match.Item3 <= tolerance)).Select(match => new Tuple<int, int>(match.Item1, match.Item2)).ToList();
        }

        //This tests each of the two frames of reference for axes (choose which A and B) and offsets.
        //We always map A onto B.
        public List<Tuple<int, int>> MatchByFarthest3PointsThenProximity()
        {
            var matchup = new List<Tuple<int, int>>();

            //pick A and B each for 3 farthest apart
            var fr3PtsA = setA.Find3FarthestPoints();
            var fr3PtsB = setB.Find3FarthestPoints();

            // A frame needs three points, so fewer in either set gives an empty matchup.
            if (fr3PtsA.Count < 3 || fr3PtsB.Count < 3)
                return matchup;

            //orient so they're in the same cordinate frame

            var frameA = new NTransform();
            var frameB = new NTransform();
            frameA.SetOrigPtXAxisPtXYPlanePt(fr3PtsA.ToArray());
            frameB.SetOrigPtXAxisPtXYPlanePt(fr3PtsB.ToArray());

            // Combines A's frame with the inverse of B's frame to get the transform applied to B
            // points below.
            var Bbyfr3 = frameA * !frameB; //setting B to A's frame)

            return MatchByTransformingThenProximity(Bbyfr3.ToScalingTransform());
        }

        /// <summary>
        /// bringBtoA is applied to mapped copies of B, and the proximity pass runs on a new
        /// instance with this one's settings; its indices stay valid here because Select keeps B's
        /// order.
        /// </summary>
        public List<Tuple<int, int>> MatchByTransformingThenProximity(NScalingTransform bringBtoA)
        {
            //B is moved to match A, so copies are used to compare to the label (set A). The indexes are all for the originals.
            var bMapped = setB.Select(nVector => bringBtoA * nVector.GetNVector()).ToList();
            var autoSync = new AutoCorrespondPointSets(setA, bMapped, this);
            return autoSync.MatchByProximity();
        }

        /// <summary>
        /// Two-stage match: the inter-point distance matchup seeds a best fit of A (nominal) to B
        /// (actual), and the fitted transform is applied to B before proximity matching. Fewer than
        /// three coarse pairs or a failed fit give an empty result.
        /// </summary>
        public List<Tuple<int, int>> MatchByInterPointDistanceThenProximity()
        {
            var matchup = new List<Tuple<int, int>>();

            var coarseMatchup = MatchByInterPointDistance();
            if (coarseMatchup.Count < 3)
                return matchup;
            
            var fit = new BestFitPointsToPoints();
            PushMatchupIntoBestFit(coarseMatchup, fit);

            fit.Guess();
            // Guess does not read varyScale, so setting it afterwards still takes effect in
            // RunFit.
            fit.varyScale = varyScale;

            if (!fit.RunFit())
                return matchup;

            //replace setB with the transformed ones
            var bMapped = setB.Select(nVector => fit.trans * nVector.GetNVector()).ToList();

            //redo part of ctor
            var autoSync = new AutoCorrespondPointSets(setA, bMapped, this);

            //redo Proximity
            matchup = autoSync.MatchByProximity();

            logger.Trace("IPD prox match:");
            foreach (var m in matchup)
                logger.Trace(m.ToString());

            return matchup;
        }

        /// <summary>
        /// One pair of A points with their distance and, after the B scan, the single B pair whose
        /// distance matched and by how much; valid goes false when the distance is ambiguous in A
        /// or claimed by more than one B pair.
        /// </summary>
        class InterPointDistanceSet
        {
            public int a1, a2;
            public double distance;
            public bool valid = true;
            public bool hasMatch;
            public int b1, b2;
            public double delta;

            public override string ToString()
            {
                return $"a {a1.ToString()},{a2.ToString()}  b {b1.ToString()},{b2.ToString()}  dist {distance.ToString()} delta {delta.ToString()}";
            }
        }

        /// <summary>
        /// Matches points by the distances between them, which rotation and translation leave
        /// unchanged. Step 1 keeps A distances distinct from all others, step 2 pairs each with
        /// exactly one B pair of equal length, and step 3 gives each A point the B point shared by
        /// all its matched pairs; conflicting assignments are then removed.
        /// </summary>
        public List<Tuple<int, int>> MatchByInterPointDistance()
        {
            var matchup = new List<Tuple<int, int>>();

            // Both sets need 3 to 100 points; pair counts grow quadratically, e.g. 100 points give
            // 4950 pairs.
            if (setA.Count < 3 || setA.Count > 100 || setB.Count < 3 || setB.Count > 100)
                return matchup;

            var aIPDSets = new List<InterPointDistanceSet>();

            for (int i = 0; i < setA.Count - 1; i++)
            {
                for (int j = i + 1; j < setA.Count; j++)
                {
                    //get the distance
                    var d = setA[i].GetNVector().Distance(setA[j].GetNVector());

                    var minD = d * similarPointDistanceRatio;  //don't allow points that close together on the label (ie, within 0.3%)

                    //only take it if the same distance isn't already used by one.
                    var inSetAlready = false;
                    foreach (var dSet in aIPDSets)
                    {
                        // A near-duplicate invalidates the existing entry and is not added itself,
                        // so both ambiguous distances drop out of step 2.
                        if (Math.Abs(dSet.distance - d) < minD)
                        {
                            inSetAlready = true;
                            dSet.valid = false;    //too similar, so don't treat as unique
                        }
                    }
                    if (!inSetAlready)
                        aIPDSets.Add(new InterPointDistanceSet() { a1 = i, a2 = j, distance = d });
                }
            }

            var aIPDSets1 = aIPDSets.Where(m => m.valid).ToList();

            logger.Trace($"after step 1 ipd count = {aIPDSets1.Count.ToString()}");
            foreach (var set1 in aIPDSets1)
                logger.Trace(set1.ToString());

            //check b, any two points that are within tolerance to distance a

            for (int i = 0; i < setB.Count - 1; i++)
            {
                for (int j = i + 1; j < setB.Count; j++)
                {
                    var distanceB = setB[i].GetNVector().Distance(setB[j].GetNVector());
                    var minDelta = Math.Max(distanceB * isItDistanceMatchRatio, isItDistanceMatchMinimum);

                    foreach (var set in aIPDSets1)
                    {
                        var delta = Math.Abs(set.distance - distanceB);

                        // Only the first A distance within range is considered for this B pair
                        // (break below); if it already had a B pair it becomes invalid, as the
                        // match is no longer one to one.
                        if (delta < minDelta)
                        {
                            if (set.hasMatch)
                            {
                                set.valid = false;   //can't have more than 1 to 1
                            }
                            else
                            {
                                set.hasMatch = true;
                                set.b1 = i;
                                set.b2 = j;
                                set.delta = delta;
                            }
                            break;  //now move on to next b points
                        }
                    }
                }
            }

            var aIPDSets2 = aIPDSets1.Where(m => m.valid && m.hasMatch).ToList();

            logger.Trace($"after step 2:");
            foreach (var set1 in aIPDSets2)
                logger.Trace(set1.ToString());

            //now find points where we have all matches for all inter point distances
            for (int i = 0; i < setA.Count; i++)
            {
                var indexSets = new List<int>();
                for (int j = 0; j < aIPDSets2.Count; j++)
                {
                    if (aIPDSets2[j].a1 == i || aIPDSets2[j].a2 == i)
                        indexSets.Add(j);   //contains 3 distance link to i
                }

                // Two matched distances are needed to decide. The B point must be an endpoint of
                // every matched B pair, so both endpoints of the first pair are counted across the
                // rest: with first pair (4,7) and two others containing 4, the counts are 2 and 0,
                // and 2 equals 3 - 1, so (i, 4) is added.
                if (indexSets.Count >= 2)
                {
                    var set = aIPDSets2[indexSets[0]];
                    var indexProbable = set.b1;
                    var indexProbableOrAlt = set.b2;

                    //how often is probable or alt chosen?
                    var indexProbableCounts = 0;
                    var indexProbableOrAltCounts = 0;
                    for (int j = 1; j < indexSets.Count; j++)
                    {
                        var set1 = aIPDSets2[indexSets[j]];
                        if (indexProbable == set1.b1 || indexProbable == set1.b2) indexProbableCounts++;
                        if (indexProbableOrAlt == set1.b1 || indexProbableOrAlt == set1.b2) indexProbableOrAltCounts++;
                    }
                    // Equal counts, including both zero, leave the point unmatched; a candidate
                    // must also appear in every remaining set.
                    if (indexProbableCounts != indexProbableOrAltCounts) //decide which is right
                    {
                        if (indexProbableCounts == indexSets.Count - 1)
                            matchup.Add(new Tuple<int, int>(i, indexProbable));
                        else if (indexProbableOrAltCounts == indexSets.Count - 1)
                            matchup.Add(new Tuple<int, int>(i, indexProbableOrAlt));
                    }
                }
            }

            var numRemoved = RemoveConflictingMatches(matchup);

            logger.Trace($"IPD match:  (after cleaning {numRemoved.ToString()} duplicates)");
            foreach (var m in matchup)
                logger.Trace(m.ToString());

            return matchup;
        }

        /// <summary>
        /// Returns null for fewer than three pairs or a failed fit, otherwise the fit statistics
        /// with the transform and a robustness of 0 when the fit gives none.
        /// </summary>
        public FitResultsWithTransformAndRobustness TestMatchupByBestFitting(List<Tuple<int, int>> matchup)
        {
            if (matchup.Count < 3)
                return null;

            var fit = new BestFitPointsToPoints();
            PushMatchupIntoBestFit(matchup, fit);

            fit.Guess();
            fit.varyScale = varyScale;

            if (!fit.RunFit())
                return null;

            var res = new FitResultsWithTransformAndRobustness(fit.GetStatistics())
            {
                fitTransform = fit.trans,
                robustnessFactor = fit.GetRobustness() ?? 0.0
            };
            return res;
        }

        /// <summary>
        /// A becomes the nominal and B the actual of each fit point, so the fitted transform
        /// carries B points onto A.
        /// </summary>
        public void PushMatchupIntoBestFit(List<Tuple<int, int>> matchup, BestFitPointsToPoints bft)
        {
            foreach (var m in matchup)
                bft.points.Add(new BestFitPoint(setA[m.Item1].GetNVector(), setB[m.Item2].GetNVector()));
        }

        /// <summary>
        /// Repeatedly finds the first two matches sharing an A index or a B index, removes both and
        /// rescans until none conflict. With three matches on one B index, the first pass removes
        /// two and the third survives if nothing else conflicts with it. Returns the number
        /// removed.
        /// </summary>
        static int RemoveConflictingMatches(List<Tuple<int, int>> matches)
        {
            var removeCount = 0;

            //clean up duplicates of same pair
            var dupFound = false;
            do
            {
                if (matches.Count < 2)
                    return removeCount;
                dupFound = false;

                for (int i = 0; i < matches.Count - 1; i++)
                {
                    var m1 = matches[i];
                    for (int j = i + 1; j < matches.Count; j++)
                    {
                        var m2 = matches[j];
                        if (m1.Item1 == m2.Item1 || m1.Item2 == m2.Item2)
                        {
                            matches.Remove(m1);
                            matches.Remove(m2);
                            removeCount += 2;
                            dupFound = true;
                            break;
                        }
                    }
                    if (dupFound)
                        break;
                }
            }
            while (dupFound);

            return removeCount;
        }


        //static logging member
        //------------------
        static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("AutoCorrespondPointSets");

    }

    /// <summary>
    /// FitResults extended with the fitted transform and the solver's robustness factor, as filled
    /// by TestMatchupByBestFitting.
    /// </summary>
    public class FitResultsWithTransformAndRobustness : FitResults
    {
        public GARSALIA.Core.NScalingTransform fitTransform = null;
        public double robustnessFactor = 0;
        public FitResultsWithTransformAndRobustness() { }
        public FitResultsWithTransformAndRobustness(FitResults results)
            : base(results) { }
    }

}
