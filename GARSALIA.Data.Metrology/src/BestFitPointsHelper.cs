using GARSALIA.Core;
using GARSALIA.Fitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Methods that determine if point names in one list have matches in another list.
    /// </summary>
    public static class BestFitPointsHelper
    {
        /// <summary>
        /// Loops through both lists and creates a match when the names are the same and there are no duplicates.
        /// </summary>
        /// <param name="listA"></param>
        /// <param name="listB"></param>
        /// <param name="redundantNames"></param>
        /// <returns></returns>
        public static List<Tuple<int, int>> NameMatchPointSets(List<PointToy> listA, List<PointToy> listB, out bool redundantNames)
        {
            List<Tuple<int, int>> matches = new List<Tuple<int, int>>();
            redundantNames = false;
            for (int iA = 0; iA < listA.Count; iA++)
            {
                PointToy a = listA[iA];
                for (int iB = 0; iB < listB.Count; iB++)
                {
                    PointToy b = listB[iB];
                    if (string.Compare(a.Name, b.Name, true) == 0)  // if a and b have the same name
                    {
                        // don't allow redundant names in listB.
                        Tuple<int, int> existingMatch = matches.Where(match => match.Item1 == iA || match.Item2 == iB).FirstOrDefault();
                        if (existingMatch != null)
                        {
                            redundantNames = true;
                            break;
                        }
                        else
                        {
                            matches.Add(new Tuple<int, int>(iA, iB));
                        }
                        if (redundantNames)
                            break;
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// Convert a BestFitPoints result to an ErrorSet by scaling deltas by the weights.
        /// </summary>
        /// <param name="bft"></param>
        /// <returns></returns>
        public static ErrorSet GetErrorSetFromFit(this BestFitPointsToPoints bft)
        {
            if (bft.points.Count == 0)
                return null;

            ErrorSet result = new ErrorSet();
            foreach (BestFitPoint pt in bft.points)
            {
                NFreeVector delta = new NFreeVector(pt.delta);
                if (!bft.IgnoreWeights)
                {
                    NVector weight = pt.weight.GetComponentsZeroOrOne();
                    delta = new NFreeVector(delta.MultiplyComponents(weight));
                }
                result.ErrorList.Add(new ErrorItemVec { Name = pt.name, Value = delta.Length(), Delta = new NFreeVector(delta), SourceEntity = pt.actualSourceEntity });
            }
            if (result.ErrorList.Count < 1)
                return null;
            return result;
        }

        /// <summary>
        /// Make an ErrorSet from a point to surface fit.
        /// </summary>
        /// <param name="bft"></param>
        /// <returns></returns>
        public static ErrorSet GetErrorSetFromFit(GARSALIA.Fitting.FitPointsToObjects bft)
        {
            if ((bft?.Points?.Count ?? 0) == 0)
                return null;

            ErrorSet result = new ErrorSet();
            foreach (GARSALIA.Fitting.ObjFitPoint pt in bft.Points)
            {
                result.ErrorList.Add(new ErrorItemVec { Name = pt.name, Value = pt.error, SourceEntity = pt.sourceEntity });
            }
            if (result.ErrorList.Count < 1)
                return null;
            return result;
        }
    }
}
