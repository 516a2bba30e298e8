/*
 * Base class for GD&T check toys that turns a check into an evaluation result and a criteria
 * report. ComputeCheck skips the work while the building is aligning relationships. Otherwise it
 * calls Evaluate. Evaluate marshals the check and its datums through GDTMetroMarshaller, sends
 * them to the GDTAnalysis provider with the building's units and evaluation method, logs the
 * outcome under a numbered prefix, and stores it in LastEvalResults. GetCriteriaResults and Scale
 * read that stored result. Convert and Scale rescale it when unit profiles change. A static
 * counter, guarded by a lock, numbers every evaluation across all instances.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.GDT;

namespace GARSALIA.Data.Metrology
{
    [System.Serializable]
    public abstract class GDTCheckToy : GeometryConstructionGDTCheck
    {
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("GDTCheckToy");

        /// <summary>
        /// Starts at -1 so that the first Evaluate, which pre-increments under _nextEvalIdxLock,
        /// gets index 0.
        /// </summary>
        private static int _nextEvalIdx = -1;

        private static object _nextEvalIdxLock = new object();

        /// <summary>
        /// GDTResults eval results from last evaluation.
        /// This member will be valid after "LastEvaluationStatus" is Evaluated
        /// </summary>
        private GDTResults lastEvalResults;

        /// <summary>
        /// This is feedback from last computation.
        /// </summary>
        public GDTResults LastEvalResults
        {
            get => lastEvalResults;
            set => lastEvalResults = value;
        }

        public GDTCheckToy()
        {
        }

        /// <summary>
        /// Delegates to the virtual Set, so a subclass override of Set runs here too.
        /// </summary>
        public GDTCheckToy(GDTCheckToy source) => this.Set(source);

        public virtual void Set(GDTCheckToy source)
        {
            // A null source, or a source without results, leaves LastEvalResults null.
            this.LastEvalResults = source?.LastEvalResults?.MakeCopy<GDTResults>();
        }

        public override string ToString() => this.GetType().Name;

        public GDTCheckToy Convert(UnitsProfile from, UnitsProfile to)
        {
            // Scaling is applied to the MakeCopy result rather than to this instance, and that
            // result is returned unscaled when from == to.
            GDTCheckToy ret = this.MakeCopy<GDTCheckToy>();

            if (from == to)
                return ret;

            double conversionLength = UnitOfLength.GetConversionFactor(from.LengthUnits, to.LengthUnits);
            double conversionAngle = UnitOfAngle.GetConversionFactor(from.AngleUnits, to.AngleUnits);
            // Both factors go to the virtual Scale; the base version rescales only LastEvalResults
            // and does nothing when it is null.
            ret.Scale(conversionLength, conversionAngle);

            return ret;
        }

        public virtual void Scale(double sLength, double sAngle) => this.LastEvalResults?.Scale(sLength, sAngle);

        public override bool ComputeCheck()
        {
            // While alignment is in progress this returns true without evaluating and without
            // touching ComputationValid or LastEvalResults; a null building counts as not in
            // progress.
            if (this.GetMetrologyBuilding()?.RelationshipAlignmentInProgress ?? false)
                return true;

            base.ComputeCheck();
            // Cleared before evaluating so that a null result or an Unknown status leaves the
            // check marked invalid.
            this.ComputationValid = false;
            // Evaluate also stores what it returns in LastEvalResults, except on its early
            // returns.
            GDTResults evalResults = Evaluate();
            if (evalResults != null && evalResults.OverallStatus != GDTResults.Status.Unknown)
                this.ComputationValid = true;
            return this.ComputationValid;
        }

        public GDTResults Evaluate()
        {
            logger.Warn("GDTCheckToy -- EVALUTE: " + this.Name);
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

            string logPrefix = "";
            int evalIdx = -1;
            // The index is reserved under the lock so concurrent evaluations get distinct numbers;
            // D4 pads it, so 7 is logged as "[0007]".
            lock (_nextEvalIdxLock)
                evalIdx = ++_nextEvalIdx;
            logPrefix = "[" + evalIdx.ToString("D4") + "]";

            this.LogCheck(logPrefix);

            // Returned as is when the building or its units are missing; those early exits leave
            // LastEvalResults unchanged.
            GDTResults results = new GDTResults() { ErrorMessages = "unknown error" };
            var building = this.GetMetrologyBuilding();
            if (building == null)
                return results;
            var units = this.GetBuildingUnits();
            if (units == null)
                return results;

            // Only GDTCheckBasicTolToy instances supply a tolerance here; other checks get null.
            results.AllowedTolerance = (this as GDTCheckBasicTolToy)?.Tolerance;

            // first, marshal our POCO up
            GDTCheck gdtCheck;
            List<GDTCheck> datums;
            // The marshaller receives results, so on failure the error logged below is whatever
            // message it left there, or the "unknown error" default.
            bool success = GDTMetroMarshaller.GetGDTCheck(this, out gdtCheck, out datums, results);
            if (success)
            {
                // second, evaluate it
                results = ProviderStubHub.GDTAnalysis.EvaluateGDT(gdtCheck, datums, units, building.SettingsBucket.GDTEvaluationMethod);
                logger.Debug($"{logPrefix} result: {results}");
                if (results.WarningMessages.HasElements())
                {
                    // Multi-line messages are logged one line each, with empty lines dropped.
                    foreach (var warning in results.WarningMessages.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
                        logger.Debug($"{logPrefix} WARNING: {warning}");
                }
                if (results.ErrorMessages.HasElements())
                {
                    foreach (var error in results.ErrorMessages.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
                        logger.Debug($"{logPrefix} ERROR: {error}");
                }
            }
            else
                logger.Error($"{logPrefix} ERROR: failed to marshal, {results.ErrorMessages}");
            logger.Debug($"{logPrefix} ===================================");

            logger.Debug($"{logPrefix}");

            // Stored whether marshalling succeeded or failed, so GetCriteriaResults reports the
            // latest attempt.
            this.LastEvalResults = results;
            return results;
        }

        public override CriteriaGDT GetCriteriaResults()
        {
            // Null when no evaluation has stored results yet.
            var evalCopy = this.LastEvalResults?.MakeCopy<GDTResults>();

            CriteriaGDT rslt = new CriteriaGDT()
            {
                Name = this.Name,
                Tag = GDTMetroMarshaller.GetCriteriaTag(this),
                Results = evalCopy,
                Check = this,
                Nominal = null,
                Actual = null,
                Delta = null,
            };

            // For dimension checks, Nominal comes from a plus-minus tolerance, Actual is
            // MeasuredDeviation and Delta is their difference. For example, 10.2 measured against
            // nominal 10.0 gives 0.2. Without a plus-minus tolerance, Delta stays null.
            var zis = this as GDTCheckDimensionToy;
            if (zis != null)
            {
                var tol = zis.Tolerance as GDTDimensionTolPlusMinus;
                if (tol != null)
                {
                    rslt.Nominal = tol.Nominal;
                }
                if (evalCopy != null)
                {
                    rslt.Actual = evalCopy.MeasuredDeviation;
                    if (rslt.Nominal != null)
                        rslt.Delta = evalCopy.MeasuredDeviation - rslt.Nominal;
                }
            }
            else
            {
                // Other checks report only the deviation as delta, and only when the evaluation
                // did not end in Unknown.
                if (evalCopy != null && evalCopy.OverallStatus != GDTResults.Status.Unknown)
                    rslt.Delta = evalCopy.MeasuredDeviation;
            }

            return rslt;
        }

        /// <summary>
        /// Follows DataTransformAffectsResults, which is true unless a subclass overrides it.
        /// </summary>
        public override bool RecomputeNeededWhenDataTransforms { get => this.DataTransformAffectsResults; }

        /// <summary>
        /// Writes a header, each check feature, then the primary, secondary and tertiary datum
        /// buckets, all under the same prefix as the evaluation.
        /// </summary>
        private void LogCheck(string logPrefix)
        {
            logger.Debug($"{logPrefix}");
            string name = this.DescriptiveName;
            // The user name is appended only when it is set and differs from the type name.
            if (this.Name.HasElements() && this.Name != this.GetType().Name)
                name += $", \"{this.Name}\"";
            name += $", {this.GetPathDescription()}";
            logger.Debug($"{logPrefix} ===================================  >>> {name} <<<");
            logger.Debug($"{logPrefix} {this.ToString()}");

            var checkFeatures = this.GetGeometryConstructionsForCheck();
            if (checkFeatures.HasElements())
            {
                foreach (var item in checkFeatures)
                {
                    LogFeature($"{logPrefix} (check feature)", item);
                }
            }

            LogDatumBucket(logPrefix, "primary", this.GetDatumBucketPrimary());
            LogDatumBucket(logPrefix, "secondary", this.GetDatumBucketSecondary());
            LogDatumBucket(logPrefix, "tertiary", this.GetDatumBucketTertiary());

            logger.Debug($"{logPrefix} -----");
        }

        /// <summary>
        /// A null or empty bucket logs nothing. Only children that are a Cubby holding a
        /// GeometryConstruction are logged, with the material modifier appended when the cubby has
        /// a GDTMatModToy child.
        /// </summary>
        private void LogDatumBucket(string logPrefix, string bucketName, Node datumBucket)
        {
            var datumFeats = datumBucket?.Children;
            if (!datumFeats.HasElements())
                return;

            foreach (var item in datumFeats)
            {
                var cubby = item as Cubby;
                if (cubby == null)
                    continue;
                var feat = cubby.GetToy() as GeometryConstruction;
                if (feat == null)
                    continue;

                string logDesc = $"{logPrefix} ({bucketName} datum feature)";
                var matMod = cubby.GetSpecificSingleChild<GDTMatModToy>();
                if (matMod != null)
                    logDesc += $" mod: {matMod.Mod},";
                LogFeature(logDesc, feat);
            }
        }

        private void LogFeature(string logPrefix, GeometryConstruction feat)
        {
            string datumLabel = "";
            // The datum label appears only when non-empty. A null feature or geometry is printed
            // as null rather than throwing.
            string label = (feat?.TypedBehavior?.Settings as GeometryConstructionBehaviorSettings)?.DatumLabel;
            if (label.HasElements())
                datumLabel = $"datumLabel: {label}, ";
            var geometry = feat?.GetNominalOrComputedNominal()?.GetGeometry();
            logger.Debug($"{logPrefix} name: {feat?.Name}, {datumLabel}nominal: ({geometry?.GetType()?.Name ?? "null"}) {geometry?.ToString() ?? "null"}");
        }

        /// <summary>
        /// Override to specify that this toy supports a unilateral or bilateral zone (default false).
        /// </summary>
        public virtual bool HasZoneType => false;

        /// <summary>
        /// Override to specify that this toy supports the use of a direction spec (default false).
        /// </summary>
        public virtual bool SupportsDirection => false;

        /// <summary>
        /// Override to specify that this toy supports cross section criteria (default false).
        /// </summary>
        public virtual bool HasCrossSectionCriteria => false;

        /// <summary>
        /// Override to determine if this check supports the specified evaluation method (default false).
        /// </summary>
        /// <param name="method">Specify the evaluation method.</param>
        /// <returns>Returns true if the evaluation method is supported by this check.</returns>
        public virtual bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method) => false;

        /// <summary>
        /// Defaults to true, so checks are recomputed on data transforms unless a subclass opts
        /// out.
        /// </summary>
        public virtual bool DataTransformAffectsResults => true;
    }
}
