/*
 * Holds a thread-safe list of vector items, each with a signed magnitude, and presents them as an
 * error set, as regional values, and as a callout target. Every change to the list goes through
 * OnVectorsChanged, which drops the cached error set, bumps the revision counter and clears
 * callout caches, so dependent views rebuild. LastErrorSet is built lazily from GetErrorSet.
 * Statistics, the min/max pair and the regional queries all work on GetSignedMagnitude values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class VectorGroupToy : MetrologyBuildingToy, IRegionalValues, ICalloutTarget
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("VectorGroupToy");

        /// <summary>
        /// Readonly reference; contents are replaced in place via ReplaceWith or Clear, never by
        /// swapping the list.
        /// </summary>
        private readonly GarsaliaThreadSafeList<VectorGroupItem> vectorList = new GarsaliaThreadSafeList<VectorGroupItem>();
        public override string DescriptiveName => Strings.Vector_Group;

        /// <summary>
        /// Not serialized, so SetDefaults is what sets it true after deserialization.
        /// </summary>
        [NonSerialized]
        private bool valid;

        public bool Valid
        {
            get => valid;
            set => valid = value;
        }

        public VectorGroupToy()
        {
            SetDefaults();
        }

        public GarsaliaThreadSafeList<VectorGroupItem> Vectors => vectorList;

        /// <summary>
        /// Ranks by delta length, with a null delta counted as 0. A desiredCount above the item
        /// count returns every item.
        /// </summary>
        public List<VectorGroupItem> VectorsWorstSubset(int desiredCount)
        {
            //Do the work thread-safely
            return vectorList
                .OrderByDescending(foo => foo.Delta?.Length() ?? 0.0)
                .Take(desiredCount).ToList();
        }

        public void SetVectors(IEnumerable<VectorGroupItem> replacementVectors)
        {
            vectorList.ReplaceWith(replacementVectors);
            OnVectorsChanged();
        }

        /// <summary>
        /// Must follow any edit to the vectors; otherwise LastErrorSet and callouts keep showing
        /// stale values.
        /// </summary>
        public void OnVectorsChanged()
        {
            logger.Debug($"last error set cleared for {this}");
            lastErrorSet = null; //so any associated callouts will update themselves
            MarkRevision();
            this.ClearMyCalloutsCaches();
        }

        /// <summary>
        /// Moves every item in place, then signals the change; always reports success.
        /// </summary>
        public override bool TransformToy(NScalingTransform deltaTransInWorld)
        {
            foreach (var vector in Vectors)
            {
                vector.TransformItem(deltaTransInWorld);
            }
            OnVectorsChanged();
            return true;
        }

        public (VectorGroupItem min, VectorGroupItem max)? GetMinMaxVectors()
        {
            // Returns null for an empty list.
            if ((vectorList?.Count ?? 0) < 1)
            {
                return null;
            }

            VectorGroupItem min = null;
            VectorGroupItem max = null;
            foreach (var vgi in vectorList)
            {
                //Min
                if (min == null)
                {
                    min = vgi;
                }
                else
                {
                    // Strict comparisons keep the earliest item on ties. For magnitudes -2, 3, -5,
                    // min is -5 and max is 3.
                    if (vgi.GetSignedMagnitude() < min.GetSignedMagnitude())
                    {
                        min = vgi;
                    }
                }
                //Max
                if (max == null)
                {
                    max = vgi;
                }
                else
                {
                    if (vgi.GetSignedMagnitude() > max.GetSignedMagnitude())
                    {
                        max = vgi;
                    }
                }
            }

            return (min, max);
        }

        /// <summary>
        /// Cache built on first read of LastErrorSet and cleared by OnVectorsChanged; access to it
        /// is not locked.
        /// </summary>
        private ErrorSet lastErrorSet;
        public ErrorSet LastErrorSet
        {
            get
            {
                if (lastErrorSet == null)
                {
                    lastErrorSet = GetErrorSet();
                }

                return lastErrorSet;
            }
        }

        public List<double> GetSignedMagnitudes()
        {
            return Vectors.Select(vectorGroupItem => vectorGroupItem.GetSignedMagnitude()).ToList();
        }

        public List<object> GetSourceEntities()
        {
            return Vectors.Select(vectorGroupItem => vectorGroupItem.SourceEntity).ToList();
        }

        public VectorErrorStatistics ComputeStatistics()
        {
            return new VectorErrorStatistics(GetSignedMagnitudes());
        }

        public ErrorSet GetErrorSet()
        {
            // Converts a Vector Group into an error set
            var retMe = new ErrorSet();
            foreach (var vectorItem in Vectors) // each of these has a delta to the point
            {
                // Null items are skipped, so the error list can be shorter than Vectors.
                if (vectorItem == null)
                    continue;

                // Grab the target from the vector item. It should be a batch mapping, e.g. some nominal point mapped by batch mapping.
                string name = (vectorItem.SourceEntity as Toy)?.Name;

                var err = new ErrorItem()
                {
                    Name = name ?? @"VG",
                    Value = vectorItem.GetSignedMagnitude(),
                    SourceEntity = vectorItem.SourceEntity,
                };
                retMe.ErrorList.Add(err);

            }

            return retMe;
        }

        public void Clear()
        {
            vectorList.Clear();
            OnVectorsChanged();
        }

        /// <summary>
        /// Runs from the constructor and before deserialization fills fields. Because
        /// _revisionLevel is serialized, its stored value then replaces this 1.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext c = default)
        {
            Valid = true;
            this._revisionLevel = 1;
        }

        //----------------
        #region IRegionalValues

        public void MarkRevision()
        {
            // Atomic increment, so concurrent changes each bump the revision exactly once.
            Interlocked.Increment(ref _revisionLevel);
        }

        public long RevisionLevel => Interlocked.Read(ref _revisionLevel);

        private long _revisionLevel = 1;

        public bool CanHaveRegionalValues()
        {
            return true;
        }

        public List<double> GetRegionalValues(NVector center, double radius)
        {
            // Compares squared distances, avoiding a square root. For radius 2, an item at
            // distance exactly 2 has squared distance 4, which is not above 4, so it is included.
            var rad2 = radius * radius;
            return vectorList.Where(vectorGroupItem => vectorGroupItem.Origin.SquaredDistance(center) <= rad2)
                .Select(vectorGroupItem => vectorGroupItem.GetSignedMagnitude()).ToList();
        }

        public StatisticsDouble ComputeRegionalValueStatistics()
        {
            if (!CanHaveRegionalValues())
            {
                return null;
            }

            // Uses all signed magnitudes, not a region, since CanHaveRegionalValues is always
            // true.
            return new StatisticsDouble(GetSignedMagnitudes());
        }

        #endregion

        #region ICalloutTarget

        /// <summary>
        /// Combines the direct callout, if any, with every CalloutToy found under the callout node.
        /// </summary>
        public List<CalloutToy> GetMyCallouts()
        {
            var result = new List<CalloutToy>();

            var callout = GetCallout();
            if (callout != null)
            {
                result.Add(callout);
            }

            var calloutNode = GetCalloutNode();
            if (calloutNode != null)
            {
                result.AddRange(calloutNode.GetSpecificChildToysAndDrillContainers<CalloutToy>());
            }

            return result;
        }


        #endregion
    }
}
