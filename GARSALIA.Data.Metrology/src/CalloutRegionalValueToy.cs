/*
 * Computes an error value for a callout from regional data around a location point, and caches it.
 * The location lives in a prescribed Location cubby and is read back through GetLocationPoint.
 * GetErrorValue and GetErrorStatistics lock the instance and recompute lazily through
 * RefreshCacheIfNeeded. Changing RegionRadius or SampleMode, running Compute, or calling
 * ClearCache marks the cache dirty, so the next read recomputes. A recompute needs both a
 * reducible location point and data implementing IRegionalValues; otherwise both results stay
 * null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
        [Serializable]
    public class CalloutRegionalValueToy : CalloutToy
    {
        public enum SamplingOptions
        {
            Average,
            MaxAbs
        }

        /// <summary>
        /// Every assignment clears the cache, even one that sets the same value, so the next getter
        /// samples the data again.
        /// </summary>
        public double RegionRadius { get => regionRadius; set { regionRadius = value; ClearCache(); } }
        public SamplingOptions SampleMode { get => sampleMode; set { sampleMode = value; ClearCache(); } }

        /// <summary>
        /// Returns null when there is no location, no IRegionalValues data, or no samples within
        /// the radius; otherwise it returns Avg or the signed Max, depending on SampleMode.
        /// </summary>
        public double? GetErrorValue()
        {
            // RefreshCacheIfNeeded takes no lock of its own, so it must only run while this lock
            // is held, as it is here and in GetErrorStatistics.
            lock (this)
            {
                this.RefreshCacheIfNeeded();
                return this.errorValue;
            }
        }

        //===================================================================================
        public FitResults GetErrorStatistics()
        {
            lock (this)
            {
                this.RefreshCacheIfNeeded();
                return this.errorStatistics;
            }
        }
        //===================================================================================
        public IPointReducible GetLocationPoint()
        {
            // The as-cast yields null when the Location cubby's toy does not implement
            // IPointReducible.
            return GetPrescribedChildsToy((int)StockChildIds.Location) as IPointReducible;
        }   //----------------------------------------
        public void SetLocationPoint(NVector coordinateInWorld)
        {   //----------------------------------------
            // Wraps the coordinate in a new PointToy named as the origin and hands it to the toy
            // overload, which does the cubby replacement.
            var pointToy = new PointToy() { Name = Strings.Origin, Point = coordinateInWorld.MakeCopy() };
            SetLocationPoint(pointToy);
        }   //---------------------------
        public void SetLocationPoint(IPointReducible point)
        {
            // Points that are not Toy instances are ignored, and the existing location stays
            // attached.
            var lToy = point as Toy;
            if (lToy == null)
                return;

            var locationCubby = GetPrescribedChildOrAdd((int)StockChildIds.Location);
            // The old toy is detached with notification before the new one is attached, so the
            // cubby holds a single location.
            locationCubby.DetachToy(notify: true);
            locationCubby.AttachToy(lToy);
        }

        //===================================================================================
        public override List<int> GetPrescribedInputs()
        {   //--------------------------------------------
            // The base may return null; starting a new list then still registers Location as an
            // input.
            var base_list = base.GetPrescribedInputs() ?? new List<int>();
            base_list.Add((int)StockChildIds.Location);
            return base_list;
        }   //--------------------------------------------
        //===================================================================================
        public override bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            // Clearing before the base compute means the next read recomputes against whatever the
            // compute produced.
            ClearCache();
            return base.Compute(spawnedChanges, cancelToken);
        }
        //===================================================================================
        public override Cubby MakePrescribedChild(int id)
        {   //----------------------------------------
            Cubby newChild = null;
            switch (id)
            {   //----------------------------------------
                // The Location cubby is created empty and registered with AddChildWithoutToy;
                // SetLocationPoint fills it later. Any other id is handled by the base.
                case (int)StockChildIds.Location:
                {
                    newChild = new Cubby(id);
                }
                break;
            }   //----------------------------------------
            if (newChild != null)
                AddChildWithoutToy(newChild, true);
            else
                newChild = base.MakePrescribedChild(id);

            return newChild;
        }   //----------------------------------------
        //===================================================================================
        public void ClearCache()
        {
            lock (this)
            {
                this.resultsCacheClean = false;
                this.errorValue = null;
                this.errorStatistics = null;
            }   //--------------------------------------------
        }   //--------------------------------------------
        //===================================================================================
        private bool RefreshCacheIfNeeded()
        {   //-------------------------------------------
            // Returns false when the cached results are still valid, and true after a recompute.
            if (this.resultsCacheClean) return false;
            //--------------------------------------------
            this.errorValue = null;
            this.errorStatistics = null;
            //--------------------------------------------
            var location = this.GetLocationPoint()?.GetReduciblePoint();
            var regional = this.GetData() as IRegionalValues;
            if (location != null && regional != null)
            {   //--------------------------------------------
                var data = regional.GetRegionalValues(location, this.RegionRadius);
                if (data?.Count > 0)
                {   //--------------------------------------------
                    this.errorStatistics = new FitResults(data);
                    // Statistics come from all samples, then Max is overwritten by
                    // data.MaxAbsSignedValue(); sampleMode then chooses between Avg and this Max.
                    this.errorStatistics.Max = data.MaxAbsSignedValue();
                    this.errorValue = this.sampleMode ==  SamplingOptions.Average ? this.errorStatistics.Avg : this.errorStatistics.Max;
                    logger.Info($"RECALC {this.Name}, error {this.errorValue}");
                }
            }   //--------------------------------------------
            // The cache is marked clean even when nothing was computed, so missing inputs keep
            // returning null until something clears the cache.
            this.resultsCacheClean = true;
            return true;
        }   //--------------------------------------------

        private double? errorValue;
        private FitResults errorStatistics;
        private bool resultsCacheClean;
        /// <summary>
        /// Defaults are a radius of 0.01 and MaxAbs sampling.
        /// </summary>
        private double regionRadius = 0.01;
        private SamplingOptions sampleMode = SamplingOptions.MaxAbs;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(CalloutRegionalValueToy));
    }
}
