/*
 * Compares measured points or point clouds against reference geometry and publishes the signed
 * deviations as one of three outputs: a vector group, a colored error cloud or a colored error
 * mesh. Compute resets state and makes sure the output for the selected mode exists. It then runs
 * ComputeWorker, which projects the measured positions onto every projection target in the
 * reference bucket, compensates each result for probe offset and stores the signed distances. On
 * failure Compute clears everything, and it always deletes the outputs of modes not selected. The
 * stored signed errors feed GetErrorSet, GetEResiduals and Statistics. The extreme deviations
 * drive the high and low point features kept under the points node.
 */
using GARSALIA.Core;
using GARSALIA.CADAlignment;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Meshing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// A comparison is wired through prescribed child ids. Ids 1 and 30 are the measurement and
    /// reference input buckets. Ids 31, 37 and 38 hold the vector group, error cloud and error mesh
    /// outputs, and id 13 is the node holding the high and low point features.
    /// </summary>
    [Serializable]
    public class ComparisonToy : MetrologyBuildingToy, IFreezable, IComputable, IDirtManagement, IResiduals, IMeasurementTarget, IPostDeserialize
    {
        /// <summary>
        /// DesiredOutput chooses which of the three outputs is built and kept. MaxPointCount,
        /// MaxVectorCount, the outlier settings and MeshMaxEdgeLength are read during
        /// ComputeWorker.
        /// </summary>
        ComparisonSettings settings = new ComparisonSettings();
        /// <summary>
        /// Replaced by a statistics object built from SignedErrorList after each successful
        /// compute, and reset to an empty instance when Compute fails.
        /// </summary>
        VectorErrorStatistics statistics = new VectorErrorStatistics();
        private bool active = true;
        public ComparisonSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public VectorErrorStatistics Statistics
        {
            get { return statistics; }
            set { statistics = value; }
        }

        /// <summary>
        /// Returns null until a compute has succeeded, because SignedErrorList is null before the
        /// first success and after any failure. When a vector group output exists, its source
        /// entities are attached to the error set.
        /// </summary>
        public ErrorSet GetErrorSet()
        {
            if (SignedErrorList == null) return null;
            var result = new ErrorSet(SignedErrorList);
            var vg = GetVectorGroup();
            if (vg != null)
            {
                List<object> sourceEnts = vg.GetSourceEntities();
                result.SetSourceEntities(sourceEnts, true);
            }
            return result;
        }

        public bool ActivelyComputed
        {
            get { return active; }
            set { active = value; }
        }

        #region dirty/compute stuff

        private bool dirty = false;
        public bool Dirty
        {
            get { return dirty; }
            set
            {
                dirty = value;
            }
        }

        /// <summary>
        /// Set by Compute from the result of ComputeWorker.
        /// </summary>
        private bool computationValid = false;
        public bool ComputationValid
        {
            get { return computationValid; }
            set { computationValid = value; }
        }

        /// <summary>
        /// Cleared at the start of each Compute and set to a localized string key when
        /// ComputeWorker rejects its inputs. Some failure paths return false without setting it: a
        /// missing input or reference bucket, and an unsuccessful mesh coloring.
        /// </summary>
        private string reasonComputationIsInvalid;
        public string ReasonComputationIsInvalid
        {
            get { return reasonComputationIsInvalid; }
            set { reasonComputationIsInvalid = value; }
        }
        #endregion

        /// <summary>
        /// Holds one signed distance per kept probe bundle entry, in projection order, after edge
        /// and outlier filtering. It is assigned before the outputs are built, so a later failure
        /// in the mesh path is undone by Compute setting it back to null.
        /// </summary>
        private double[] SignedErrorList = null;

        /// <summary>
        /// The order matters. CreateAppropriateOutput runs first so the output for the selected
        /// mode exists and is marked invalid. ComputeWorker sets it valid only on success, and
        /// RemoveUnneededOutputs then drops the outputs of the other modes. Returns the same value
        /// stored in ComputationValid.
        /// </summary>
        public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            SoleInputInstrument = null;
            ReasonComputationIsInvalid = null;
            MetrologyBuilding bld = GetMetrologyBuilding();
            CreateAppropriateOutput();
            ComputationValid = ComputeWorker(bld, cancelToken);
            // All three outputs are cleared, not only the selected one, because an output from a
            // previous mode may still exist until RemoveUnneededOutputs runs below.
            if (!ComputationValid)
            {
                Statistics = new VectorErrorStatistics();
                GetVectorGroup()?.Clear();
                GetColoredCloud()?.Clear();
                GetColoredMesh()?.Clear();
                SignedErrorList = null;
                // Only the output of the selected mode is flagged invalid. The other outputs are
                // deleted by RemoveUnneededOutputs a few lines later.
                if (Settings.DesiredOutput == ComparisonSettings.OutputMode.Cloud)
                {
                    var c = GetColoredCloud();
                    if (c != null)
                        c.Valid = false;
                }
                else if (Settings.DesiredOutput == ComparisonSettings.OutputMode.Mesh)
                {
                    var m = GetColoredMesh();
                    if (m != null)
                        m.Valid = false;
                }
                else if (Settings.DesiredOutput == ComparisonSettings.OutputMode.VectorGroup)
                {
                    var v = GetVectorGroup();
                    if (v != null)
                        v.Valid = false;
                }

                // Removes the inputs and nominals of the high and low point features so they do
                // not keep extremes from an earlier successful compute.
                ClearOutputPoints(bld);
            }

            // Runs on both success and failure.
            RemoveUnneededOutputs();

            // The high and low point features are reported to the caller whether or not the
            // compute succeeded. The getters create them under the points node if they are
            // missing.
            spawnedChanges.Add(new SpawnedChange(GetHighPointFeature(), (List<Toy>)null, false));
            spawnedChanges.Add(new SpawnedChange(GetLowPointFeature(), (List<Toy>)null, false));

            logger.Warn("Comparison: " + this.Name + " RECOMPUTED!");
            return ComputationValid;
        }

        /// <summary>
        /// 1 is the measurement bucket and 30 the reference bucket, matching MakePrescribedChild.
        /// </summary>
        public List<int> GetPrescribedInputs()
        {
            return new List<int>(){
                  1,
                  30
                };
        }

        /// <summary>
        /// 31 is the vector group, 37 the error cloud, 38 the error mesh and 13 the points node,
        /// matching MakePrescribedChild.
        /// </summary>
        public List<int> GetPrescribedOutputs()
        {
            return new List<int>(){
                  31,
                  37,
                  38,
                  13
                };
        }

        static private readonly ILogIt logger = LogItFactory.Instance.GetLogger("ComparisonToy");

        /// <summary>
        /// Returns false, usually with a reason, when inputs are rejected. Returns true after the
        /// output, statistics and high and low points are updated. It can throw through
        /// ThrowIfCancellationRequested when the token is cancelled.
        /// </summary>
        private bool ComputeWorker(MetrologyBuilding bld, CancellationTokenSource cancelToken)
        {
            // Cloud and mesh output modes are refused up front. Vector group output is still
            // allowed, but cloud inputs are checked against the license again once clouds are
            // found.
            if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                if (Settings.DesiredOutput == ComparisonSettings.OutputMode.Cloud)
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }
                else if (Settings.DesiredOutput == ComparisonSettings.OutputMode.Mesh)
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }
            }

            List<Toy> tList;
            List<Toy> refList;
            // Only the reading of both buckets' child lists happens under the lock. Projection and
            // output building run outside it on the captured lists.
            lock (this)
            {
                // Get the data
                InputBucket ibktTool = GetInputBucket();
                if (ibktTool == null) return false;
                tList = ibktTool.GetChildToysAndDrillContainers();

                InputBucket ibkt = GetReferenceBucket();
                if (ibkt == null) return false;
                refList = ibkt.GetChildToysAndDrillContainers();
                // A single invalid physical reference input aborts the whole comparison.
                if (ibkt.AreAnyPhysicalInputsInvalid(refList))
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Reference_input_invalid);
                    return false;
                }
            }
            // When any cloud is among the measurement inputs, the cloud branch further down
            // replaces the point positions as the data to project.
            List<CloudToy> clouds = InputBucket.GetCloudsForAnalysis(tList, false);
            bool hasCloud = clouds.Count > 0;
            // Invalid measurement inputs reject the compute only when no cloud is present. With
            // clouds, this check is skipped.
            if (!hasCloud && tList != null)
            {
                var ibktTool = GetInputBucket();
                if (ibktTool?.AreAnyPhysicalInputsInvalid(tList) ?? false)
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                    return false;
                }
            }

            // Positions come from explicit points or reducible entities, followed by the valid
            // points of feature constructions. fpts maps each such point to its owning
            // construction so results can be traced back to the feature.
            List<PointToy> positions = DataExtractionHelpers.ExtractPointsOrReduciblePoints(tList);
            Dictionary<PointToy, GeometryConstruction> fpts = DataExtractionHelpers.ExtractPointFeatures(tList);

            if (fpts.Any())
            {
                positions.AddRange(fpts.Keys.Where(p => p.Valid));
            }

            bool hasPoints = positions.Count > 0;

            // positionVectors stays index-aligned with positions. sourceByCenter later matches
            // ptList entries by reference, so that lookup finds a source only for NVector
            // instances present in both lists.
            List<NVector> positionVectors = positions.Select(pointToy => pointToy.GetNVector()).ToList();
            List<NVector> ptList = positionVectors.GetLimitedSubset(Settings.MaxPointCount).ToList();

            // The reference must provide at least one projection target. A reference holding only
            // other toy types fails here.
            List<IProjectionTarget> projectionTargets = refList.GetSpecificToys<IProjectionTarget>();
            if(projectionTargets.Count < 1)
            {
                ReasonComputationIsInvalid = Strings.GetKey(()=> Strings.Nothing_to_project_to);
                return false;
            }

            // In the cloud path hasPoints is cleared, so cloud samples are never paired with point
            // toys or their offsets. ptList is replaced by up to MaxPointCount clipped cloud
            // points. If that list is empty, the projection simply receives zero points.
            if (hasCloud)
            {
                if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }
                hasPoints = false;
                var ptsFromClouds = CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(clouds, Settings.MaxPointCount);
                if (ptsFromClouds.Count < 1)
                {
                    hasCloud = false;
                }
                ptList = ptsFromClouds.Select(pt => pt.GetNVector()).ToList();
            }

            List<ProbeOffsetCompensationBundle> probeBundle;
            // A tolerance of 0 disables outlier rejection. Otherwise the configured tolerance is
            // passed on, and larger absolute deviations are dropped.
            PerformComparisonProjection(positions, hasPoints, ptList, projectionTargets, out probeBundle, cancelToken, Settings.IgnoreEdgeProjections, Settings.RejectOutliers ? Settings.OutlierRejectionTolerance : 0);

            // Keyed by instance identity, so two measured points with identical coordinates stay
            // distinct. A probe centre then maps back to exactly the point toy it came from.
            var sourceByCenter = new Dictionary<NVector, PointToy>(new ReferenceComparer());
            if (hasPoints)
            {
                for (int i = 0; i < positionVectors.Count; i++)
                {
                    if (positionVectors[i] != null)
                        sourceByCenter[positionVectors[i]] = positions[i];
                }
            }

            // The count can be smaller than ptList, because edge projections, failed projections
            // and outliers are skipped when the bundle is built.
            this.SignedErrorList = ProbeOffsetHelper.GetSignedErrorList(probeBundle).ToArray();

            // Cancellation is checked after the errors are stored but before any output toy is
            // modified.
            if (cancelToken != null)
            {
                cancelToken.Token.ThrowIfCancellationRequested();
            }

            if (Settings.DesiredOutput == ComparisonSettings.OutputMode.VectorGroup)
            {
                var vectors = new List<VectorGroupItem>();
                // create viewable error vectors
                var useBundle = probeBundle.GetLimitedSubset(Settings.MaxVectorCount);
                for (int i = 0; i < useBundle.Count; i++)
                {
                    ProbeOffsetCompensationBundle pocb = useBundle[i];
                    PointToy positionToy = null;
                    // Source entities are matched through the probe centre each result was
                    // projected from.
                    if (hasPoints && pocb.ProbeCompInput?.probeCenter != null)
                    {
                        sourceByCenter.TryGetValue(pocb.ProbeCompInput.probeCenter, out positionToy);
                    }
                    // For a feature point this is its owning construction, for a plain point it is
                    // the point toy, and when no match exists (for example cloud samples) it is
                    // null.
                    object src = GetSourceEntityFromPointToy(fpts, positionToy);
                    var vgi = new VectorGroupItem(pocb);
                    vgi.SourceEntity = src;
                    vectors.Add(vgi);
                }
                // Reuses the existing vector group if the slot already holds one. The vectors are
                // then replaced wholesale and marked valid.
                var vg = GetVectorGroupOrAdd();
                vg.SetVectors(vectors);
                vg.Valid = true;
            }
            else if (Settings.DesiredOutput == ComparisonSettings.OutputMode.Cloud)
            {
                MakeColoredCloud(GetColoredCloudOrAdd(), probeBundle);
            }
            else if(Settings.DesiredOutput == ComparisonSettings.OutputMode.Mesh)
            {
                // A CAD model takes priority over a mesh, and in each case only the first one
                // found in the reference is used. CAD is tessellated at MeshMaxEdgeLength in the
                // building's units.
                var cads = refList.GetSpecificToys<CADToy>();
                var meshes = refList.GetSpecificToys<MeshToy>();
                NMesh useMesh = null;
                if (cads.Count > 0)
                {
                    Stopwatch meshWatch = Stopwatch.StartNew();
                    useMesh = ProviderStubHub.MeshingOperations.MakeMeshFromCAD(cads[0].Model, GetBuildingUnits(), Settings.MeshMaxEdgeLength, cancelToken);
                    logger.Debug($"MeshingOperations.MakeMeshFromCAD took {meshWatch.Elapsed}");
                }
                else if (meshes.Count > 0)
                {
                    useMesh = meshes[0].GetMeshCopy();
                }
                else
                {
                    ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_CAD_or_mesh);
                    return false;
                }

                NValueMesh nvm = new NValueMesh(useMesh);
                var ptsUse = new List<NVector>( probeBundle.Count );
                var signedErrors = new List<double>( probeBundle.Count );
                // Edge projections are left out of the mesh coloring even when
                // IgnoreEdgeProjections kept them in the bundle. ptsUse and signedErrors grow
                // together, so index i in one matches index i in the other.
                foreach ( var pob in probeBundle )
                {
                    if ( !pob.ProbeCompInput.projectionResults.edgeProjection )
                    {
                        ptsUse.Add( pob.ProbeCompInput.projectionResults.point );
                        signedErrors.Add( pob.ProbeCompResult.signedDistance );
                    }
                }

                Stopwatch helperWatch = Stopwatch.StartNew();
                var outputResult = ProviderStubHub.MeshingOperations.ComparePointsAndMeshMakeColorMesh(nvm, ptsUse, cancelToken, signedErrors);
                logger.Debug($"MeshingOperations.ComparePointsAndMeshMakeColorMesh took {helperWatch.Elapsed}");
                // Returns without a reason string. Compute then clears the outputs and
                // SignedErrorList.
                if (!outputResult.Successful)
                    return false;
                nvm = outputResult.MeshResult;
                
                var toy = GetColoredMeshOrAdd();
                // The colored mesh replaces the mesh in the output toy. The output is flagged as
                // CAD-derived when the mesh came from a CAD model.
                toy.SwapMesh(nvm);
                toy.Valid = true;
                if (cads.HasElements())
                {
                    toy.WasExtractedFromCad = true;
                }
            }

            // Each feature point gets a nominal made from its projected foot point. It is matched
            // through the probe centre each result was projected from.
            if (hasPoints && fpts.Any())
            {
                // Now fill result points to give them values.
                for (int i = 0; i < probeBundle.Count; i++)
                {
                    // A feature's nominal becomes the foot point and normal of the projection of
                    // its own measured point. An existing nominal point toy is updated in place
                    // rather than replaced.
                    GeometryConstruction fc;
                    PointToy sourcePoint;
                    NVector center = probeBundle[i].ProbeCompInput?.probeCenter;
                    if (center != null && sourceByCenter.TryGetValue(center, out sourcePoint) && fpts.TryGetValue(sourcePoint, out fc))
                    {
                        PointAndNormal pcp = probeBundle[i].ProbeCompInput?.projectionResults;
                        if (pcp?.point != null)
                        {
                            PointToy pos = new PointToy
                            {
                                Name = fc.Name + " " + Strings.Nominal,
                                Point = pcp.point,
                                Normal = pcp.normal
                            };
                            PointToy pt = fc.GetNominal() as PointToy;
                            if (pt == null)
                            {
                                fc.SetNominal(pos);
                            }
                            else
                            {
                                pt.SetPhysicalProperties(pos);
                            }
                        }
                    }
                }
            }

            // Statistics are computed from the full signed error list, not from the limited set of
            // displayed vectors.
            VectorErrorStatistics stats = new VectorErrorStatistics(this.SignedErrorList);
            this.Statistics = stats;

            logger.Info(stats.ToString());

            // The high and low points are updated last, from the complete bundle, after clearing
            // their previous inputs.
            ComputeOutputPoints(bld, probeBundle);
        
            return true;
        }

        /// <summary>
        /// Compares by identity and hashes with RuntimeHelpers.GetHashCode, so any value-based
        /// Equals or GetHashCode on NVector is bypassed.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<NVector>
        {
            public bool Equals(NVector a, NVector b) { return ReferenceEquals(a, b); }
            public int GetHashCode(NVector v) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(v); }
        }

        /// <summary>
        /// Returns null when either argument is null. Otherwise it returns the feature owning the
        /// point, or the point itself when the point is not a feature point.
        /// </summary>
        public object GetSourceEntityFromPointToy(Dictionary<PointToy, GeometryConstruction> ptsToFeatDict, PointToy ptToy)
        {
            if (ptsToFeatDict == null || ptToy == null)
                return null;
            GeometryConstruction gc;
            if (ptsToFeatDict.TryGetValue(ptToy, out gc))
            {
                return gc;
            }
            return ptToy;
        }

        /// <summary>
        /// Projects all of ptList in one call, then pairs projectedPoints[i] with ptList[i] and,
        /// for points, with points[i]. This relies on projection results coming back in input
        /// order. Null projections, edge projections when ignored, and outliers are skipped, so
        /// probeBundle can be shorter than ptList.
        /// </summary>
        public static void PerformComparisonProjection(List<PointToy> points, bool hasPoints, List<NVector> ptList, List<IProjectionTarget> projectionTargets, out List<ProbeOffsetCompensationBundle> probeBundle, CancellationTokenSource cancelToken = null, bool ignoreEdgeProjections = true, double outlierRejectionTolerance = 0)
        {
            logger.Info($"Projecting {ptList.Count} points....");
            Stopwatch watch = Stopwatch.StartNew();
            ProjectionBundle projections = new ProjectionBundle(projectionTargets);
            IList<PointAndNormal> projectedPoints = projections.ProjectPoints(ptList, cancelToken);
            if (cancelToken != null)
            {
                cancelToken.Token.ThrowIfCancellationRequested();
            }
            logger.Info($"  projection took {watch.Elapsed}");

            probeBundle = new List<ProbeOffsetCompensationBundle>();

            for (int i = 0; i < projectedPoints.Count; i++)
            {
                PointAndNormal ppn = projectedPoints[i];
                NVector ptSrc = ptList[i];
                PointToy positionToy = null;
                // Only real point inputs with a matching index carry a target offset. Cloud
                // samples are compensated with no probe offset.
                if (hasPoints && points.HasIndex(i))
                {
                    positionToy = points[i];
                }
                if (ppn != null && ppn.point != null)
                {
                    if (ignoreEdgeProjections && ppn.edgeProjection)
                        continue;
                    ProbeOffsetCompensationInput input = new ProbeOffsetCompensationInput
                    {
                        probeCenter = ptSrc,
                        projectionResults = ppn
                    };
                    if (positionToy != null)
                    {
                        input.probeOffset = positionToy.GetTargetOffset();
                    }
                    ProbeOffsetCompensationResult result = ProbeOffsetHelper.CompensateForProbe(input);
                    // For example, with a tolerance of 0.2, a signed distance of -0.35 is dropped
                    // and 0.15 is kept.
                    if(outlierRejectionTolerance > 0 && Math.Abs(result.signedDistance) > outlierRejectionTolerance) // Outlier rejection.
                        continue;
                    probeBundle.Add(new ProbeOffsetCompensationBundle(input, result));
                    // Cancellation is checked after each kept point, so a cancelled run leaves
                    // probeBundle partly filled before throwing.
                    if (cancelToken != null)
                    {
                        cancelToken.Token.ThrowIfCancellationRequested();
                    }
                }
            }
        }

        /// <summary>
        /// Each bundle entry contributes its compensated projected point, with its signed distance
        /// as that point's value. The two lists stay aligned. The cloud's data is replaced entirely
        /// and marked valid, even when the bundle is empty.
        /// </summary>
        public static void MakeColoredCloud(CloudToy toyToFill, List<ProbeOffsetCompensationBundle> probeBundle)
        {
            // Create the colored cloud output
            List<NPoint> ptsForCloud = new List<NPoint>();
            List<double> valForCloud = new List<double>();
            foreach (ProbeOffsetCompensationBundle pocb in probeBundle)
            {
                ptsForCloud.Add(pocb.ProbeCompResult.projectedPoint.ToNPoint());
                valForCloud.Add(pocb.ProbeCompResult.signedDistance);
            }
            CloudDataPoints cdp = new CloudDataPoints();
            cdp.AddPoints(ptsForCloud);
            cdp.SetValues(valForCloud);
            toyToFill.SwapPointCloud(cdp);
            toyToFill.Valid = true;
        }

        /// <summary>
        /// Reset to null at the start of every Compute.
        /// </summary>
        public Instrument SoleInputInstrument { get; set; }

        /// <summary>
        /// Each known id creates its child and attaches it with AddChild. Any id not handled here
        /// falls through to the base class.
        /// </summary>
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby result = null;
            if (id == 1)
            {
                result = new Cubby(new InputBucket() { Name = Strings.Measurements }, id);
                AddChild(result, true);
            }
            else if (id == 30)
            {
                result = new Cubby(new InputBucket() { Name = Strings.Reference }, id);
                AddChild(result, true);
            }
            else if (id == 31)
            {
                result = new Cubby(new VectorGroupToy() { Name = Strings.Vector_Group }, id);
                AddChild(result, true);
            }
            else if (id == 37)
            {
                result = new Cubby(new CloudToy(new CloudDataPoints(true)) { Name = Strings.Error_Cloud }, id);
                AddChild(result, true);
            }
            else if (id == 38)
            {
                result = new Cubby(new MeshToy { Name = Strings.Error_Mesh }, id);
                AddChild(result, true);
            }
            else if (id == 13)
            {
                result = new Cubby(new Node() { Name = Strings.Points }, id);
                AddChild(result, true);
            }
            if (result == null)
            {
                result = base.MakePrescribedChild(id);
            }
            return result;
        }


        public Node GetPointsBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(13) as Node;
        }

        /// <summary>
        /// Getting the feature has a side effect. On first use it creates the points node and a
        /// point construction at prescribed id 49, then builds that construction's required
        /// children. Later calls return the existing toy.
        /// </summary>
        public GeometryConstruction GetHighPointFeature()
        {
            var ptsbkt = GetPointsBucketOrAdd();
            var holder = ptsbkt.GetPrescribedChild(49);
            if (holder == null)
            {
                GeometryConstruction point = new GeometryConstruction(new PointBehavior()) { Name = Strings.High_Point };
                holder = new Cubby(point, 49);
                ptsbkt.AddChild(holder, true);
                point.MakeRequiredChildren();
                return point;
            }
            return holder.GetToy() as GeometryConstruction;
        }

        /// <summary>
        /// Same as the high point feature, but at prescribed id 50.
        /// </summary>
        public GeometryConstruction GetLowPointFeature()
        {
            var ptsbkt = GetPointsBucketOrAdd();
            var holder = ptsbkt.GetPrescribedChild(50);
            if (holder == null)
            {
                GeometryConstruction point = new GeometryConstruction(new PointBehavior()) { Name = Strings.Low_Point };
                holder = new Cubby(point, 50);
                ptsbkt.AddChild(holder, true);
                point.MakeRequiredChildren();
                return point;
            }
            return holder.GetToy() as GeometryConstruction;
        }

        public void BuildPointsBucketAndResultsIfNeeded()
        {
            GetHighPointFeature();
            GetLowPointFeature();
        }

        /// <summary>
        /// Finds the maximum and minimum signed distances in one pass. Strict comparisons keep the
        /// first index on ties. For example, distances [0.2, -0.1, 0.2, -0.3] give high index 0 and
        /// low index 3, and a single entry is both high and low. An empty bundle leaves both
        /// indexes at -1, so only the clearing happens.
        /// </summary>
        void ComputeOutputPoints(MetrologyBuilding bld, List<ProbeOffsetCompensationBundle> probeBundle)
        {
            int highVecIndex = -1;
            int lowVecIndex = -1;
            double highVal = double.MinValue;
            double lowVal = double.MaxValue;
            for (int i = 0; i < probeBundle.Count; i++)
            {
                var pocb = probeBundle[i];
                if (pocb.ProbeCompResult.signedDistance > highVal)
                {
                    highVal = pocb.ProbeCompResult.signedDistance;
                    highVecIndex = i;
                }
                if (pocb.ProbeCompResult.signedDistance < lowVal)
                {
                    lowVal = pocb.ProbeCompResult.signedDistance;
                    lowVecIndex = i;
                }
            }

            // Previous inputs and nominals are removed first, so each feature ends up with only
            // the point added below.
            ClearOutputPoints(bld);

            if (highVecIndex >= 0)
            {
                ProbeOffsetCompensationBundle pocb = probeBundle[highVecIndex];
                PointToy toy = new PointToy() { Name = Strings.High_Point };
                // The measured point is the probe centre with its target offset, so the feature is
                // computed from the same measured position as the comparison.
                toy.Point = pocb.ProbeCompInput.probeCenter;
                toy.SetTargetOffsets(new TargetOffsets(pocb.ProbeCompInput.probeOffset));

                var hp = GetHighPointFeature();
                hp.GetInputBucketOrAdd().AddChild(new Cubby(toy, 0), true);
                var changeList = new List<SpawnedChange>();
                // The feature is computed immediately. On success the feature and its physical toy
                // are marked not dirty.
                if (hp.Compute(changeList))
                {
                    hp.Dirty = false;
                    hp.GetActualPhysicalToy().Dirty = false;
                }

                PointToy posEx = new PointToy();
                posEx.Name = Strings.High_Point + " " + Strings.Nominal;
                // The nominal is the projected foot point with its normal, and it is set after the
                // compute.
                posEx.Point = pocb.ProbeCompInput.projectionResults.point;
                posEx.Normal = pocb.ProbeCompInput.projectionResults.normal;
                hp.SetNominal(posEx);
            }
            if (lowVecIndex >= 0)
            {
                ProbeOffsetCompensationBundle pocb = probeBundle[lowVecIndex];
                PointToy toy = new PointToy() { Name = Strings.Low_Point };
                toy.Point = pocb.ProbeCompInput.probeCenter;
                toy.SetTargetOffsets(new TargetOffsets(pocb.ProbeCompInput.probeOffset));

                var lp = GetLowPointFeature();
                lp.GetInputBucketOrAdd().AddChild(new Cubby(toy, 0), true);
                var changeList = new List<SpawnedChange>();
                if (lp.Compute(changeList))
                {
                    lp.Dirty = false;
                    lp.GetActualPhysicalToy().Dirty = false;
                }

                PointToy posEx = new PointToy();
                posEx.Name = Strings.Low_Point + " " + Strings.Nominal;
                posEx.Point = pocb.ProbeCompInput.projectionResults.point;
                posEx.Normal = pocb.ProbeCompInput.projectionResults.normal;
                lp.SetNominal(posEx);
            }
        }

        /// <summary>
        /// For both features, this removes the input toys from the building, invalidates the
        /// physical result, removes the nominal and recomputes. The feature then reflects having no
        /// input.
        /// </summary>
        void ClearOutputPoints(MetrologyBuilding bld)
        {
            List<SpawnedChange> changeList = new List<SpawnedChange>(); // just to keep unused compute results.
            List<GeometryConstruction> outputPoints = new List<GeometryConstruction>();
            outputPoints.Add(GetHighPointFeature());
            outputPoints.Add(GetLowPointFeature());

            foreach (var op in outputPoints)
            {
                InputBucket ibkt = op.GetInputBucket();
                if (ibkt != null)
                {
                    IEnumerable<Toy> children = ibkt.GetDirectChildToys();
                    bld.RemoveToys(children, false);
                }
                PhysicalToy phys = op.GetActualPhysicalToy();
                if (phys != null)
                    phys.Valid = false;
                op.RemoveNominal(false);
                op.Compute(changeList);
            }
        }

        /// <summary>
        /// Creates both input buckets, the output for the current mode, and the points node with
        /// its high and low features.
        /// </summary>
        public override void MakeRequiredChildren()
        {
            GetReferenceBucketOrAdd();
            GetInputBucketOrAdd();
            CreateAppropriateOutput();
            BuildPointsBucketAndResultsIfNeeded();
        }

        public InputBucket GetInputBucket()
        {
            return GetPrescribedChildsToy(1) as InputBucket;
        }

        public InputBucket GetInputBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(1) as InputBucket;
        }

        public InputBucket GetReferenceBucket()
        {
            return GetPrescribedChildsToy(30) as InputBucket;
        }

        public InputBucket GetReferenceBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(30) as InputBucket;
        }

        /// <summary>
        /// Checks in priority order: vector group, then cloud, then mesh. Returns null when none of
        /// the three exists.
        /// </summary>
        public MetrologyBuildingToy GetOutputToy()
        {
            var vg = GetVectorGroup();
            if (vg != null) return vg;
            var cc = GetColoredCloud();
            if (cc != null) return cc;
            return GetColoredMesh();
        }

        public VectorGroupToy GetVectorGroup()
        {
            return GetPrescribedChildsToy(31) as VectorGroupToy;
        }

        /// <summary>
        /// The slot is reused only when it already holds exactly a VectorGroupToy, since this is an
        /// exact type match and not a subclass check. Otherwise a new one named after this
        /// comparison replaces the slot's toy. The cloud and mesh getters below follow the same
        /// pattern.
        /// </summary>
        private VectorGroupToy GetVectorGroupOrAdd()
        {
            var outputHolder = GetPrescribedChildOrAdd(31);
            if (outputHolder == null)
                return null;

            var result = new VectorGroupToy();
            if (outputHolder.GetToy() != null && outputHolder.GetToy().GetType() == result.GetType())
            {
                return outputHolder.GetToy() as VectorGroupToy;
            }
            result.Name = this.Name;
            outputHolder.ReplaceToyKeepingExistingHolders(result);
            return result;
        }

        /// <summary>
        /// Deletion goes through the building, which also performs triggered deletions. It does
        /// nothing when there is no building.
        /// </summary>
        private void DeleteVectorGroup()
        {
            var vg = GetVectorGroup();
            if (vg == null)
                return;

            GetMetrologyBuilding()?.PerformDeletionOfOutputsAndTriggeredDeletions(vg.Yield());
        }

        public CloudToy GetColoredCloud()
        {
            return GetPrescribedChildsToy(37) as CloudToy;
        }

        private CloudToy GetColoredCloudOrAdd()
        {
            var outputHolder = GetPrescribedChildOrAdd(37);
            if (outputHolder == null)
                return null;

            var result = new CloudToy();
            if (outputHolder.GetToy() != null && outputHolder.GetToy().GetType() == result.GetType())
            {
                return outputHolder.GetToy() as CloudToy;
            }

            result.Name = this.Name;
            outputHolder.ReplaceToyKeepingExistingHolders(result);
            return result;
        }

        private void DeleteColoredCloud()
        {
            var cc = GetColoredCloud();
            if (cc == null)
                return;

            GetMetrologyBuilding()?.PerformDeletionOfOutputsAndTriggeredDeletions(cc.Yield());
        }

        public MeshToy GetColoredMesh()
        {
            return GetPrescribedChildsToy(38) as MeshToy;
        }

        private MeshToy GetColoredMeshOrAdd()
        {
            var outputHolder = GetPrescribedChildOrAdd(38);
            if (outputHolder == null)
                return null;

            var result = new MeshToy();
            if (outputHolder.GetToy() != null && outputHolder.GetToy().GetType() == result.GetType())
            {
                return outputHolder.GetToy() as MeshToy;
            }

            result.Name = this.Name;
            outputHolder.ReplaceToyKeepingExistingHolders(result);
            return result;
        }

        private void DeleteColoredMesh()
        {
            var cc = GetColoredMesh();
            if (cc == null)
                return;

            GetMetrologyBuilding()?.PerformDeletionOfOutputsAndTriggeredDeletions(cc.Yield());
        }

        /// <summary>
        /// For a given mode exactly one branch runs. The output is ensured and marked invalid until
        /// ComputeWorker succeeds.
        /// </summary>
        private void CreateAppropriateOutput()
        {
            if (Settings.DesiredOutput == ComparisonSettings.OutputMode.VectorGroup)
            {
                var vg = GetVectorGroupOrAdd();
                vg.Valid = false;
            }

            if (Settings.DesiredOutput == ComparisonSettings.OutputMode.Cloud)
            {
                var cc = GetColoredCloudOrAdd();
                cc.Valid = false;
            }

            if (Settings.DesiredOutput == ComparisonSettings.OutputMode.Mesh)
            {
                var cc = GetColoredMeshOrAdd();
                cc.Valid = false;
            }
        }

        /// <summary>
        /// Deletes every output that does not belong to the current DesiredOutput.
        /// </summary>
        private void RemoveUnneededOutputs()
        {
            if (Settings.DesiredOutput != ComparisonSettings.OutputMode.VectorGroup)
            {
                DeleteVectorGroup();
            }
            if (Settings.DesiredOutput != ComparisonSettings.OutputMode.Cloud)
            {
                DeleteColoredCloud();
            }
            if (Settings.DesiredOutput != ComparisonSettings.OutputMode.Mesh)
            {
                DeleteColoredMesh();
            }
        }

        #region IResiduals Stuff

        /// <summary>
        /// Ignores the weights and returns the stored array itself, or null when no valid compute
        /// has been made.
        /// </summary>
        public double[] GetEResiduals(IResidualsWeights weights)
        {
            return SignedErrorList;
        }

        #endregion

        #region IMeasurementTarget Members

        public MetrologyBuildingToy GetMeasurementTarget()
        {
            return GetInputBucket();
        }

        /// <summary>
        /// Counts TargetToy descendants in the measurement bucket, and returns 0 when that bucket
        /// is missing.
        /// </summary>
        public int GetMeasurementCount()
        {
            int count = 0;
            InputBucket bkt = this.GetInputBucket();
            if (bkt != null)
            {
                count = bkt.GetSpecificDescendentToys<TargetToy>().Count;
            }
            return count;
        }

        public bool SinglePointMeasurement
        {
            get { return false; }
        }

        public bool CanUseTargets
        {
            get { return true; }
        }

        public bool CanUseClouds
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// After deserialization, an existing error cloud that cannot hold regional values gets its
        /// values list allocated.
        /// </summary>
        public void PostDeserialize()
        {
            var cc = GetColoredCloud();
            if (cc != null && !cc.CanHaveRegionalValues())
            {
                cc.AllocateValuesList();
            }
        }
    }
}
