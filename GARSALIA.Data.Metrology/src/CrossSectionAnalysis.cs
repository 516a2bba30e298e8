/*
 * Measures, for each input section plane, how far cloud points lying near that plane deviate from
 * the CAD models, and stores the deviations as whiskers on cut toys under the section bucket.
 * Compute first reads the input buckets under a lock. It then reconciles lastResults and the cut
 * toys with the current planes, creating cuts for new planes and deleting cuts whose plane is
 * gone. For each plane it calls ComputeWhiskers, rejects outliers, computes statistics and writes
 * the vectors and the point slice into the cut. ComputeWhiskers clips the clouds to a slab around
 * the plane, thins them, projects them onto the models twice and turns signed distances into
 * in-plane vectors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology {
	[Serializable]
	public class CrossSectionAnalysis : MetrologyBuildingToy , IFreezable, IComputable, IDirtManagement, IPostDeserialize {

		public override string DescriptiveName => Strings.Cross_Section_Analysis;

		public CrossSectionAnalysisSettings Settings {
			get => settings;
			set => settings = value;
		}

		CrossSectionAnalysisSettings settings = new CrossSectionAnalysisSettings();

		/// <summary>
		/// Concatenates SignedMagnitudes of every cut in bucket order; returns an empty list, not
		/// null, when the cut bucket is missing, and cuts with null magnitudes add nothing.
		/// </summary>
		public List<double> GetValuesForColor() {
			var allVals = new List<double>();
			var cuts = GetSectionCuts();
			if(cuts == null) {
				return allVals;
			}
			foreach(var cut in cuts) {
				var vals = cut.SignedMagnitudes;
				if(vals != null) {
					allVals.AddRange(vals);
				}
			}
			return allVals;
		}

		/// <summary>
		/// Created on the first Compute, so Results is null before that; each item pairs one
		/// section plane with its cut toy.
		/// </summary>
		private GarsaliaThreadSafeList<CrossSectionAnalysisResultItem> lastResults;

		public IList<CrossSectionAnalysisResultItem> Results => lastResults;
		
		/// <summary>
		/// Offsets copies of cutPlane by half the thickness to either side, e.g. thickness 2 gives
		/// offsets -1 and +1, and flips the second copy's Z axis while keeping X, so the two planes
		/// face opposite ways and bound the slab used for clipping.
		/// </summary>
		public List<Plane> MakeSectionFilterPlanes(Plane cutPlane,double sectionThickness) {
			var halfHeight = sectionThickness / 2;
			var topPlane = cutPlane.MakeOffsetCopy(-halfHeight);
			var botPlane = cutPlane.MakeOffsetCopy(halfHeight);
			// NOTE at the moment, planes facing away are being dropped by clipping.
			botPlane.Frame.FlipZAxisWhilePreservingXAxis();
            
			return new List<Plane> {topPlane,botPlane};
		}

		public List<CrossSectionCutToy> GetSectionCuts() {
			return GetSectionCutBucket()?.GetSpecificChildToysAndDrillContainers<CrossSectionCutToy>();
		}

		/// <summary>
		/// Matches by reference on PlaneToyObject; null when there is no cut bucket or no cut
		/// refers to the plane.
		/// </summary>
		public CrossSectionCutToy FindCutToyForSectionPlane(PlaneToy inputPlane) {
			var cuts = GetSectionCuts();
			if(cuts == null) {
				return null;
			}
			return cuts.FirstOrDefault(c => c.PlaneToyObject == inputPlane);
		}

		/// <summary>
		/// Returns null on any failure: no building, no CAD models, no points in the slab, a failed
		/// or size-mismatched projection, or no projected point inside the slab; the first
		/// projection, without a plane, only filters points and supplies distances and directions.
		/// </summary>
		Tuple<List<VectorGroupItem>, List<NPoint>,PlaneModelIntersectBundle> ComputeWhiskers(List<CloudToy> clouds, Plane cutPlane) {

			var building = GetMetrologyBuilding();
			if(building == null) {
				return null;
			}

			var models = GetInputNominals().OfType<CADToy>().Select(ct => ct.Model);
			if(models == null || !models.Any()) {
				return null;
			}
			
			var inputSet = GetThinnedAndSectionedPointsInWorld(clouds, cutPlane);
			var inputVecs = inputSet?.Select(pt => pt.GetNVector()).ToList();
			if(inputVecs == null || !inputVecs.Any()) {
				return null;
			}
			var projResults = ProviderStubHub.CADAnalysis.ProjectPointsToCADModels(models, null, inputVecs, building.Converter.BuildingUnits, GarsaliaParallelProcessing.GetNumComputationThreads(), null);
			if(projResults == null || !projResults.Success || projResults.Results.Count() != inputVecs.Count()) {
				return null;
			}
			int numValid = 0;
			// Only numValid is used here: the number of projected points that fall inside the
			// slab.
			GetSectionedProjectionResults(projResults.Results, cutPlane, out numValid);
			if(numValid == 0) {
				return null;
			}

			// Per-index arrays let the parallel loop write results without shared state.
			bool[] includeFlags = new bool[projResults.Results.Count];
			double[] signedDistances = new double[projResults.Results.Count];
			NVector[] inPlaneDirections = new NVector[projResults.Results.Count];
			NUnitVector cutPlaneZAxis = cutPlane.Frame.GetZAxis();
			
			ParallelOptions po = new ParallelOptions {
				MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads()
			};
			Parallel.For(0, projResults.Results.Count, po, (int i) => {
				includeFlags[i] = false;
				var res = projResults.Results[i];
				if(!res.GotPoint || !res.GotNormal || res.IsEdge == true) {
					return;
				}
				var normal = new NVector(res.ProjNormal);
				// A surface normal parallel to the plane's Z axis would give a zero in-plane
				// direction from the cross products below, so such points are dropped.
				if(cutPlaneZAxis.AngleBetweenIgnoreSign(normal) < 1e-14) {
					return;
				}

				includeFlags[i] = true;

				var pr = new PointAndNormal() {
					point = new NVector(res.ProjPoint),
					normal = new NUnitVector(res.ProjNormal)
				};
				double probeOffset = 0;
				var signedMag = ProbeOffsetHelper.GetDistanceCompensatedForProbe(new ProbeOffsetCompensationInput() {
					probeCenter = inputVecs[i],
					probeOffset = probeOffset,
					projectionResults = pr
				});
				signedDistances[i] = signedMag;
				// (z×n)×z equals n minus (n·z)z for unit z, the normal's component within the cut
				// plane; e.g. n=(1,0,1)/√2 and z=(0,0,1) give (1/√2,0,0).
				var cross = new NVector();
				cross.Cross(cutPlaneZAxis, normal);
				var inPlaneAlongSectionAxis = new NVector();
				inPlaneAlongSectionAxis.Cross(cross, cutPlaneZAxis);
				inPlaneDirections[i] = inPlaneAlongSectionAxis;

			});

			// Compacts the kept points; origIndices maps each compacted index back to its original
			// index for distance and direction lookup.
			var filteredPts = new List<NVector>();
			var origIndices = new List<int>();
			for(var i = 0; i < projResults.Results.Count; i++) {
				if(includeFlags[i]) {
					filteredPts.Add(inputVecs[i]);
					origIndices.Add(i);
				}
			}
			// Second projection passes the cut plane; its projected points become whisker origins
			// and its PlaneModelIntersectResults are returned.
			projResults = ProviderStubHub.CADAnalysis.ProjectPointsToCADModels(models, cutPlane, filteredPts, building.Converter.BuildingUnits, GarsaliaParallelProcessing.GetNumComputationThreads(), null);
			if(projResults == null || !projResults.Success || projResults.Results.Count() != filteredPts.Count) {
				return null;
			}
			// Each whisker has length equal to the absolute signed distance along the normalized
			// in-plane direction; e.g. a distance of -0.3 gives a 0.3-long vector pointing against
			// that direction.
			VectorGroupItem[] whiskers = new VectorGroupItem[projResults.Results.Count];
			Parallel.For(0, projResults.Results.Count, po, (int i) => {
				whiskers[i] = null;
				var res = projResults.Results[i];
				var origIndex = origIndices[i];
				if(!res.GotPoint) {
					return;
				}
				var vg = new VectorGroupItem();
				vg.Origin.Set(res.ProjPoint);
				var ipd = new NVector(inPlaneDirections[origIndex]);
				ipd.Normalize();
				ipd.Scale(signedDistances[origIndex]);
				vg.Delta.Set(ipd);
				vg.IsDeltaPositive = signedDistances[origIndex] > 0;
				whiskers[i] = vg;
			});


			var allWhiskers = new List<VectorGroupItem>();
			
			// Drops points the second projection did not hit, keeping the remaining order.
			for(int i=0;i<projResults.Results.Count;i++) {
				if(whiskers[i] != null) {
					allWhiskers.Add(whiskers[i]);
				}
			}

			// inputSet holds every thinned slab point, including those that produced no whisker.
			return Tuple.Create(allWhiskers, inputSet, projResults.PlaneModelIntersectResults );

		}

		/// <summary>
		/// Removes in place each whisker longer than AutoRejectionSigma times the RMS of all
		/// magnitudes, e.g. RMS 0.2 and sigma 3 give a 0.6 threshold; the RMS is taken once before
		/// removal and a sigma of 0 disables rejection.
		/// </summary>
		public int RemoveOutlierWhiskers(List<VectorGroupItem> whiskers) {
			if (whiskers == null || whiskers.Count < 1 || Settings.AutoRejectionSigma == 0) {
                return 0;
			}
			var stats = ComputeWhiskerStatistics(whiskers);
			var rmsThresh = stats.Rms * Settings.AutoRejectionSigma;

			int numRej = 0;

			for(int i=0;i<whiskers.Count;i++) {
				var w = whiskers[i];
				var mag = w.GetMagnitude();
				if(mag > rmsThresh) {
					// Decrementing i rechecks the element that shifts into this slot.
					whiskers.RemoveAt(i--);
				    ++numRej;
				}
			}
            if (numRej > 0) {
                logger.Info("CrossSection Analysis - REJECTED " + numRej + " whiskers");
            }
            return numRej;

		}
		/// <summary>
		/// Keeps cloud points inside the slab, thins them on a voxel grid of SectionVoxelSize, then
		/// caps the count at MaxPointCountPerSection.
		/// </summary>
		public List<NPoint> GetThinnedAndSectionedPointsInWorld(List<CloudToy> clouds, Plane cutPlane) {

			var planes = MakeSectionFilterPlanes(cutPlane, Settings.SectionThickness);
			var allPoints = CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(clouds, 0);

			// ADD clipping
			var clipper = new ClippingPlaneSet(planes);
			var originalPoints = allPoints.Where(clippedPt => !clipper.IsPointClipped(clippedPt)).ToList();
			
			var vspan = new NVoxelCloud(Settings.SectionVoxelSize);
			vspan.AddPoints(originalPoints);
			var voxelPoints = vspan.GetVoxelPoints();
			logger.Debug($"Section Points = {originalPoints.Count}, vox Section Points = {voxelPoints.Count}, limit = {settings.MaxPointCountPerSection}");

			// A count equal to the limit still goes through GetLimitedSubset.
			if (voxelPoints.Count < Settings.MaxPointCountPerSection) {
				return voxelPoints;
			}
			return voxelPoints.GetLimitedSubset(Settings.MaxPointCountPerSection).ToList();
			
		}

		/// <summary>
		/// Returns one entry per input, in order, with GotPoint cleared when the projected point
		/// lies outside the slab; numValid counts entries that had a point and stayed inside.
		/// </summary>
		public List<PointProjectionResult> GetSectionedProjectionResults(IEnumerable<PointProjectionResult> projResults, Plane cutPlane, out int numValid) {
			numValid = 0;
			var filtered = new List<PointProjectionResult>();
			
			var planes = MakeSectionFilterPlanes(cutPlane,Settings.SectionThickness );
			var clipper = new ClippingPlaneSet(planes);

			foreach (var pres in projResults) {
				var copy = pres;
				if(copy.GotPoint) {
					if(clipper.IsPointClipped(copy.ProjPoint)) {
						copy.GotPoint = false;
					}
					else {
						numValid++;
					}
				}
				filtered.Add(copy);
			}
			return filtered;
		}


		/// <summary>
		/// Max is the largest absolute magnitude; returns null for an empty list, which both
		/// callers in this class avoid by checking for whiskers first.
		/// </summary>
		public static FitResults ComputeWhiskerStatistics(IList<VectorGroupItem> whiskers) {
			if(whiskers.Count < 1) {
				return null;
			}
			var mags = new double[whiskers.Count];
			for(int i = 0; i < whiskers.Count; i++) {
				mags[i] = whiskers[i].GetMagnitude();
			}
			return new FitResults {
				Max = mags.MaxAbs(), Rms = mags.RMS(), Avg = mags.Avg(), Count = mags.Length
			};
		}

		/// <summary>
		/// Ensures the three input buckets and the output cut bucket exist.
		/// </summary>
		public override void MakeRequiredChildren() {
			GetNominalInputBucketOrAdd();
			GetMeasurementInputBucketOrAdd();
			GetSectionPlaneInputBucketOrAdd();
			GetSectionCutBucketOrAdd();
		}

		public List<PlaneToy> GetInputPlanes() {
			return GetSectionPlaneInputBucket()?.GetSpecificChildToysAndDrillContainers<PlaneToy>();
		}

		public List<PhysicalToy> GetInputNominals() {
			return GetNominalInputBucket()?.GetSpecificChildToysAndDrillContainers<PhysicalToy>();
		}

		public InputBucket GetNominalInputBucket() {
			return GetPrescribedChildsToy((int)SpecialChildrenId.InputCadAssembly) as InputBucket;
		}
		public InputBucket GetNominalInputBucketOrAdd() {
			return GetPrescribedChildsToyOrAdd((int)SpecialChildrenId.InputCadAssembly) as InputBucket;
		}

		public InputBucket GetMeasurementInputBucket() {
			return GetPrescribedChildsToy((int) SpecialChildrenId.InputMeasurementAssembly) as InputBucket;
		}

		public InputBucket GetMeasurementInputBucketOrAdd() {
			return GetPrescribedChildsToyOrAdd((int) SpecialChildrenId.InputMeasurementAssembly) as InputBucket;
		}

		public InputBucket GetSectionPlaneInputBucket() {
			return GetPrescribedChildsToy((int)SpecialChildrenId.InputPlaneAssembly) as InputBucket;
		}

		public InputBucket GetSectionPlaneInputBucketOrAdd() {
			return GetPrescribedChildsToyOrAdd((int)SpecialChildrenId.InputPlaneAssembly) as InputBucket;
		}

		/// <summary>
		/// Finds, by reference, the cubby holding the given plane toy; null when the bucket is
		/// missing or holds no such toy.
		/// </summary>
		public Cubby GetPlaneInputCubbyForPlaneToy(PlaneToy toy) {
			var inputPlaneBucket = GetSectionPlaneInputBucket();

			return inputPlaneBucket?.GetSpecificChildToysAndDrillContainersForCubbyToyPairs<PlaneToy>()
				       .FirstOrDefault(i => i.toy == toy)?.cubby;
		}

		public Node GetSectionCutBucket() {
			return GetPrescribedChildsToy((int)SpecialChildrenId.InputCutBucket) as Node;
		}

		public Node GetSectionCutBucketOrAdd() {
			return GetPrescribedChildsToyOrAdd((int)SpecialChildrenId.InputCutBucket) as Node;
		}

		/// <summary>
		/// Same query as GetSectionCuts.
		/// </summary>
		public List<CrossSectionCutToy> GetSectionCutToys() {
			return GetSectionCutBucket()?.GetSpecificChildToysAndDrillContainers<CrossSectionCutToy>();
		}

		
		bool active = true;
		public bool ActivelyComputed { get => active; set => active = value; }

		bool computationValid = false;
		string reasonComputationIsInvalid = null;

		public bool ComputationValid { get => computationValid;
			set => computationValid = value;
		}

		public string ReasonComputationIsInvalid { get => reasonComputationIsInvalid;
			set => reasonComputationIsInvalid = value;
		}

		public bool  Dirty { get => dirty;
			set => dirty = value;
		}

		bool dirty = false;
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CrossSectionAnalysis");
		/// <summary>
		/// Clears the reason and marks the computation invalid up front; returns false only with no
		/// building or when cloud operations are blocked, otherwise returns true even if some
		/// planes produced no whiskers. cancelToken is not read.
		/// </summary>
		public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null) {

			logger.Info("* * * * * COMPUTING Cross Section: " + Name);
			ReasonComputationIsInvalid = null;
			ComputationValid = false;
			if(lastResults == null) {
				lastResults = new GarsaliaThreadSafeList<CrossSectionAnalysisResultItem>();
			}
			
			var building = GetMetrologyBuilding();
			if(building == null) {
				return false;
			}
			if(ProviderStubHub.Entitlement.IsBlockingCloudOperations) {
				ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
				return false;
			}


			Stopwatch sw = Stopwatch.StartNew();
			
			List<PlaneToy> planes;
			List<PhysicalToy> fakeNominals;
			List<Toy> inputScans;
			List<CrossSectionCutToy> sectionCuts;

			// broken out to limit locking scope
			lock(this) {

				planes = GetInputPlanes();
				// this can contain both cads and cads in assemblies
				fakeNominals = GetInputNominals();

				inputScans = GetMeasurementInputBucket()?.GetChildToysAndDrillContainers();
				
				sectionCuts = GetSectionCutToys();
			}

			if(planes == null) {
				planes = new List<PlaneToy>();
			}

			bool neededToAddOrRemove = false;
			
			// remove section planes that are no longer referenced
			var res_for_plane = lastResults.Where(p => planes.Contains(p.SectionPlane)).ToList();
			logger.Debug($"list had {res_for_plane.Count} planes.  Bucket currently has {planes.Count}");
			foreach(var planeToy in planes) {
				if (!res_for_plane.Any(p => p.SectionPlane == planeToy)) {
					logger.Debug($"adding new Result for {planeToy}");
					// Reuses a bucket cut that refers to this plane; a cut created here is not in
					// sectionCuts, so the next loop replaces it with one added to the building.
					var cut = sectionCuts?.FirstOrDefault(c => c.PlaneToyObject == planeToy);
					if(cut == null) {
						cut = new CrossSectionCutToy();
						cut.GetVectorGroupOrAdd();
					}
					res_for_plane.Add(new CrossSectionAnalysisResultItem(planeToy, cut));
					neededToAddOrRemove = true;
				}
			}
			
			foreach(var resItm in res_for_plane) {
				// Any result whose cut is not a child of the cut bucket gets a new cut linked to
				// its plane and added there.
				if(sectionCuts == null || !sectionCuts.Any(existingSectionCut => resItm.SectionCut == existingSectionCut)) {
					logger.Debug("adding cross section cut toy for: " + resItm.Name);
					var cut = new CrossSectionCutToy { PlaneToyObject = resItm.SectionPlane };
					
					var node = GetSectionCutBucketOrAdd();
					building.AddToy(node, Strings.Section + "1", cut, null);
					resItm.SectionCut = cut;
					neededToAddOrRemove = true;
				}
			}
			
			if(sectionCuts != null) {
				// Cuts whose PlaneToyObject matches no current plane are deleted through the
				// building.
				var sectionCutsBeingDeleted = sectionCuts.Where(existingSectionCut  => planes.All(p => !(p == existingSectionCut.PlaneToyObject))).ToList();
				if (sectionCutsBeingDeleted.Any()) {
					building.PerformDeletionOfOutputsAndTriggeredDeletions(sectionCutsBeingDeleted );
					neededToAddOrRemove = true;
				}
			}

			lastResults.ReplaceWith(res_for_plane);
			// Notifies the building only when cuts or results were added or removed.
			if(neededToAddOrRemove) {
				building.OnToyCosmeticChange(this);
			}
			

			DebugResultsList();

			List<CloudToy> clouds = InputBucket.GetCloudsForAnalysis(inputScans);
			// With any input missing, every cut still gets its plane copy and cleared results, but
			// no whiskers are computed.
			bool noKey = planes.Count < 1 || fakeNominals == null || fakeNominals.Count < 1 || clouds == null || clouds.Count < 1;
			foreach(var resItm in res_for_plane) {
				
				var sectionValid = resItm.SectionPlane.Valid;
				var workPlane = resItm.SectionPlane.BoundedPlaneGeom.MakeCopy();
				var cutToy = resItm.SectionCut;
				cutToy.SectionPlane = workPlane;
				cutToy.ClearResults();
				
				if(!noKey) {
					if(sectionValid) {

						var data = ComputeWhiskers(clouds, workPlane);
						List<VectorGroupItem> assocWhiskers;
						List<NPoint> sectPointsInWorld;
						PlaneModelIntersectBundle planeModelInsectRes;
						if(data != null) {
							assocWhiskers = data.Item1;
							sectPointsInWorld = data.Item2;
							planeModelInsectRes = data.Item3;
							
							
							if(assocWhiskers != null && assocWhiskers.Any()) {

								// Outliers go before statistics, so Results and the vector group
								// hold only kept whiskers; if all are rejected the cut keeps its
								// cleared state.
								int numRej = RemoveOutlierWhiskers(assocWhiskers);
								if(assocWhiskers.Any()) {
									cutToy.Valid = true;
									cutToy.PlaneModelIntersectResults = planeModelInsectRes;
									cutToy.Results = ComputeWhiskerStatistics(assocWhiskers);
									
									cutToy.OutliersRejected = numRej;
									var vg = cutToy.GetVectorGroupOrAdd();
									
									vg.SetVectors(assocWhiskers);

									var pts = new CloudDataPoints();
									pts.AddPoints(sectPointsInWorld);
									var cloudToy = cutToy.GetCloudSliceOrAdd();
									cloudToy.SwapPointCloud(pts);
									cloudToy.Valid = true;

									// Reports the refreshed cloud slice as a spawned change.
									spawnedChanges.Add(new SpawnedChange(cloudToy, null, false));

									cutToy.MarkRevision();
									logger.Info("CrossSectionAnalysis: got " + assocWhiskers.Count().ToString() + " whiskers for plane:" + resItm.SectionPlane.Name);
								}
							}
						}
					}
				}
			}
			
			logger.Info($"   Cross section RunAnalysis took {sw.Elapsed}");
				
			DebugResultsList();
			ComputationValid = true;
			return true;
		}

		private void DebugResultsList() {
			logger.Info("Cross section results:");
			foreach(var res in lastResults) {
				logger.Info($"{res}");
				
			}
		}


		/// <summary>
		/// The three input bucket ids; the cut bucket is the only output.
		/// </summary>
		public List<int> GetPrescribedInputs() {
			return new List<int> { (int)SpecialChildrenId.InputCadAssembly, (int)SpecialChildrenId.InputMeasurementAssembly , (int)SpecialChildrenId.InputPlaneAssembly };
		}

		public List<int> GetPrescribedOutputs() {
			return new List<int> { (int)SpecialChildrenId.InputCutBucket};
		}

		/// <summary>
		/// Each known id gets a cubby wrapping a named bucket added as a child; any other id goes
		/// to the base class.
		/// </summary>
		public override Cubby MakePrescribedChild(int id) {
			Cubby cb = null;

			if(id == (int)SpecialChildrenId.InputCadAssembly) {
				cb = new Cubby(new InputBucket { Name = Strings.CAD_Model }, id);
				AddChild(cb);
			}

			if(id == (int) SpecialChildrenId.InputMeasurementAssembly) {
				cb = new Cubby(new InputBucket { Name = Strings.Measurements }, id);
				AddChild(cb);
			}

			if(id == (int)SpecialChildrenId.InputPlaneAssembly) {
				cb = new Cubby(new InputBucket { Name = Strings.Cut_Planes }, id);
				AddChild(cb);
			}

			if(id == (int)SpecialChildrenId.InputCutBucket) {
				cb = new Cubby(new Node { Name = Strings.Sections }, id);
				AddChild(cb);
			}

			if(cb == null) {
				cb = base.MakePrescribedChild(id);
			}

			return cb;
		}

		/// <summary>
		/// Restores a cut's missing PlaneToyObject by finding the result that holds that cut; it
		/// stays null when no result matches.
		/// </summary>
		public void PostDeserialize() {
			var cuts = GetSectionCuts();
			if(cuts != null) {
				foreach(var crossSectionCutToy in cuts) {
					if(crossSectionCutToy.PlaneToyObject == null) {
						crossSectionCutToy.PlaneToyObject = lastResults.Where(res => res.SectionCut == crossSectionCutToy).Select(res => res.SectionPlane).FirstOrDefault();
						logger.Debug($"Section Cut {crossSectionCutToy} was missing PlaneToyObject.  Looked it up in results and set to: {crossSectionCutToy.PlaneToyObject}");
					}
				}
			}
		}
	}
}
