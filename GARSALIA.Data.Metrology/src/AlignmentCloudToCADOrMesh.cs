/*
 * Aligns measured point clouds to a single nominal CAD model or mesh. It returns the motion and
 * whether the instrument should be adjusted. PerformAlignment first checks the inputs and may
 * compute a rough transform from paired helper points. Without one, it projects a sample of points
 * to decide whether the alignment provider needs an inertial starting guess, and then it calls the
 * cloud-to-CAD provider. A successful run caches the aligned points and projection targets in
 * fields, so OnCreateColoredCloudSettingChanged can rebuild the colored deviation cloud later
 * without aligning again. Both paths go through MakeColoredCloud, which obeys the MakeColoredCloud
 * setting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.CADAlignment;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class AlignmentCloudToCADOrMesh : AlignmentBehavior
	{
		public override string DescriptiveName => Strings.Cloud_to_CAD_Alignment;

		/// <summary>
		/// Adds the helper input bucket on top of the base containers; ComputeHelperPointsTransform
		/// reads its helper point constructions.
		/// </summary>
		public override void MakeInputContainers( Alignment align )
		{
			base.MakeInputContainers( align );

			align.GetHelperInputBucketOrAdd();
		}

		public AlignmentCloudToCADOrMesh()
		{
			SetDefaults();
		}

		/// <summary>
		/// Runs from the constructor and again before deserialization fills fields, so Settings
		/// starts with defaults and stored values then overwrite them.
		/// </summary>
		[OnDeserializing]
		private void SetDefaults( StreamingContext c = new StreamingContext() )
		{
			Settings = new AlignmentCloudtoCADOrMeshSettings();
		}

		public AlignmentCloudtoCADOrMeshSettings TypedSettings => Settings as AlignmentCloudtoCADOrMeshSettings;

		public override (NScalingTransform newTransform, bool shouldAdjustInstrument) PerformAlignment(
			Alignment align,
			CancellationTokenSource cancelToken = null )
		{
			// Clears stale output first: the colored cloud is deleted when disabled, otherwise
			// marked invalid, so every early return below leaves no outdated deviation colors.
			if( TypedSettings.MakeColoredCloud == false )
			{
				align.DeleteColoredCloud();
			}
			else
			{
				CloudToy oldComparisonCloud = align.GetColoredCloudOrAdd();
				oldComparisonCloud.Valid = false;
			}

			if( ProviderStubHub.Entitlement.IsBlockingCloudOperations )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.License_does_not_include_cloud_operations );
				return (null, false);
			}

			if( align.Active == false )
			{
				return (null, false);
			}

			UnitsProfile units = align.GetBuildingUnits();
			if( units == null )
			{
				return (null, false);
			}

			// Computed before the nominal checks so helper-only mode can return without CAD, mesh
			// or cloud data; instrument adjustment is requested only when a helper transform was
			// found.
			NScalingTransform helperPointsTransform = ComputeHelperPointsTransform( align );
			if (TypedSettings.OnlyPerformHelperPointsAlignment)
			{
				return (helperPointsTransform, helperPointsTransform != null);
			}

			InputBucket nominalInput = align.GetNominalInputBucket();
			if( nominalInput == null )
			{
				return (null, false);
			}

			List<Toy> nominalInputChildToys = nominalInput.GetChildToysAndDrillContainers();
			List<CADToy> nominalCADChildToys = nominalInputChildToys.GetSpecificToys<CADToy>();
			List<MeshToy> nominalMeshChildToys = nominalInputChildToys.GetSpecificToys<MeshToy>();
			// Exactly one nominal object is allowed in total; one CAD plus one mesh counts as 2
			// and is rejected.
			int nominalObjectCount = nominalCADChildToys.Count + nominalMeshChildToys.Count;
			if( nominalObjectCount < 1 )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Requires_CAD_or_mesh );
				return (null, false);
			}
			if( nominalObjectCount > 1 )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Requires_a_single_CAD_or_mesh);
				return (null, false);
			}

			InputBucket actualInput = align.GetActualInputBucket(false);
			if( actualInput == null )
			{
				return (null, false);
			}

			List<CloudToy> clouds = InputBucket.GetCloudsForAnalysis( actualInput.GetChildToysAndDrillContainers(), false );
			if( clouds.Count < 1 )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Missing_cloud_data );
				return (null, false);
			}


			NMesh nominalMesh = null;

			double fineness = 0;

			// Clouds are clipped and capped at MaxPointCount points before any of the checks
			// below.
			List<NPoint> cloudPoints = CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(clouds, TypedSettings.MaxPointCount);

			if( cloudPoints.Count < 6 )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Insufficient_Data );
				return (null, false);
			}

			// SetMinHighAndMaxLow inverts the box so the first ExpandToIncludePoint sets both
			// corners from that point.
			BoundingBox bb = new BoundingBox();
			bb.SetMinHighAndMaxLow();
			foreach( NPoint pt in cloudPoints )
			{
				bb.ExpandToIncludePoint( pt );
			}

			// Example: a cloud whose largest extent is 2000 gives a tolerance of 100, which the
			// sample RMS below is compared against.
			double inertiaPointToleranceMM = bb.GetLargestDimension() / 20; // initial alignment will check if it is within 5% of some largest dimension


			List<IProjectionTarget> targets = new List<IProjectionTarget>();
			if( nominalCADChildToys.Count > 0 )
			{
				// Since only one nominal object remains, just one of these branches runs; CAD is
				// tessellated into a mesh for the provider while the CAD toy itself serves as the
				// projection target.
				nominalMesh = nominalCADChildToys[ 0 ].Model.CreateMeshFromCADTessellation( units, new CAD.CADTessellationParams(), false, System.IntPtr.Zero, out var trans );
				targets.Add( nominalCADChildToys[ 0 ] );
			}
			if( nominalMeshChildToys.Count > 0 )
			{
				nominalMesh = nominalMeshChildToys[ 0 ].GetMeshReadOnly();
				targets.Add( nominalMeshChildToys[ 0 ] );
			}

			if( nominalMesh == null )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Invalid_nominal_data );
				return (null, false);
			}

			Stopwatch stopwatch = Stopwatch.StartNew();

			// An inertial guess is considered only without a helper transform; with one, the
			// helper-moved points serve as the start.
			bool needsInertialGuess = helperPointsTransform == null;
			if( needsInertialGuess )
			{
				// need some projections to give initial fit to estimate unbound/dammping factors
				logger.Debug( "Performing initial projection to test current situation (to avoid intertial if unneeded)" );
				List<PointToy> skipTestPoints = new List<PointToy>();
				// just use a subset with no weights as we are only interested in the rms and don't need full set
				List<NVector> nominalCADCloudsToTest = cloudPoints.GetLimitedSubset( 200 ).Select( p => p.ToNVector() ).ToList();
				ComparisonToy.PerformComparisonProjection( skipTestPoints, false, nominalCADCloudsToTest, targets, out var initialComparisons, cancelToken );
				cancelToken?.Token.ThrowIfCancellationRequested();
				// The RMS is used only when every sampled point produced a comparison; otherwise
				// the inertial guess stays on. Example: rms 30 against tolerance 100 turns it off.
				if( initialComparisons.Count == nominalCADCloudsToTest.Count )
				{
					double rms = ProbeOffsetHelper.GetSignedErrorList(initialComparisons).RMS();
					needsInertialGuess = rms > inertiaPointToleranceMM;
					logger.Info( $" initial projection of {nominalCADCloudsToTest.Count}, took {stopwatch.Elapsed}, rms = {rms}, intertial guess = {needsInertialGuess}" );
				}
				// Restarted so the provider log below times only the alignment math.
				stopwatch.Restart();
			}

			// The provider then refines from the helper pose, so its result is relative to these
			// already moved points.
			if( helperPointsTransform != null )
			{
				cloudPoints = CloudDataHelper.TransformPoints( cloudPoints, helperPointsTransform );
			}

			logger.Info( $"Starting cloud to CAD alignment math..." );
			double rejectPercent = TypedSettings.RejectOutliersTolerance;
			if( TypedSettings.RejectOutliers == false )
			{
				// With rejection off, a reject value of 10000 replaces the configured tolerance.
				rejectPercent = 10000;
			}

			var provider = ProviderStubHub.CADAlignment;
			CADAlignmentResults alignResults = new CADAlignmentResults();

			alignResults = provider.DoCloudToCADAlignment(
				cancelToken,
				nominalMesh,
				cloudPoints,
				rejectPercent,
				fineness,
				TypedSettings.RepeatAlignmentCount,
				needsInertialGuess );
			cancelToken?.Token.ThrowIfCancellationRequested();

			logger.Info( $"  done with cloud to CAD alignment math...{alignResults.Success}, time {stopwatch.Elapsed}, inertial {needsInertialGuess}" );

			if( alignResults.Success )
			{
				logger.Trace( $"alignment transform: {alignResults.Result}" );

				// Helper motion is applied first and the provider result second, so the combined
				// motion maps the raw cloud onto the nominal.
				NScalingTransform motion = helperPointsTransform != null ? alignResults.Result * helperPointsTransform : alignResults.Result;

				align.LastFitResults = new FitResults()
					{ Avg = alignResults.Avg, Max = alignResults.Max, Rms = alignResults.Rms, Count = cloudPoints.Count };
				// Cached points are the helper-moved points times the provider result, and they
				// sit in nominal space; they are stored with a copy of the targets for later
				// colored-cloud rebuilds.
				this.lastAlignmentPointsInWorld = cloudPoints.Select( pt => (alignResults.Result * pt) ).ToList();
				this.lastAlignmentProjectionTargets = targets.MakeCopy();

				MakeColoredCloud( align, lastAlignmentPointsInWorld, lastAlignmentProjectionTargets, cancelToken );
				return (motion, true);
			}

			align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Failed_to_compute_alignment );
			return (null, false);
		}

		/// <summary>
		/// Null until the first successful alignment; OnCreateColoredCloudSettingChanged checks
		/// this before rebuilding.
		/// </summary>
		private List<NPoint> lastAlignmentPointsInWorld = null;
		private List<IProjectionTarget> lastAlignmentProjectionTargets = null;

		/// <summary>
		/// Reacts to toggling the colored-cloud setting. When it is disabled, it returns the
		/// existing cloud toy, and deletes it only if deleteUnneededItems is true. When it is
		/// enabled, it returns an empty list.
		/// </summary>
		public List<Toy> OnCreateColoredCloudSettingChanged( Alignment align, bool deleteUnneededItems = true )
		{
			Building building = align.GetBuilding();

			List<Toy> result = new List<Toy>();

			if( TypedSettings.MakeColoredCloud == false )
			{
				// remove it
				CloudToy oldComparisonCloud = align.GetColoredCloud();
				if( oldComparisonCloud == null )
				{
					return result;
				}
				else
				{
					if( deleteUnneededItems )
					{
						align.DeleteColoredCloud();
					}

					result.Add( oldComparisonCloud );
					return result;
				}
			}
			else
			{
				// Without cached alignment data, no cloud can be built; the alignment is only
				// notified of a change.
				if( lastAlignmentPointsInWorld == null || lastAlignmentProjectionTargets == null )
				{
					align.OnThingChanged();
					return result;
				}

				// Rebuilds from the cached points without a cancellation token, then queues a
				// computations-finished change for the new cloud.
				MakeColoredCloud( align, lastAlignmentPointsInWorld, lastAlignmentProjectionTargets );
				CloudToy coloredCloud = align.GetColoredCloud();
				building.AddChangeToQueue( new BuildingComputationsFinished( coloredCloud.Yield() ) );
				building?.OnToyCosmeticChange( align );

				return result;
			}
		}

		/// <summary>
		/// Projects the fit points onto the targets and colors the comparison cloud by their signed
		/// deviations; the cloud is marked invalid first and stays so when there are no targets.
		/// </summary>
		private void MakeColoredCloud( Alignment align, List<NPoint> fitPts,
			List<IProjectionTarget> projectionTargets, CancellationTokenSource cancelToken = null )
		{
			if( TypedSettings.MakeColoredCloud == false )
			{
				align.DeleteColoredCloud();
				return;
			}

			CloudToy comparisonCloud = align.GetColoredCloudOrAdd();
			comparisonCloud.Valid = false;

			if( projectionTargets.Count < 1 )
			{
				return;
			}

			Stopwatch stopwatch = Stopwatch.StartNew();

			List<NVector> nominalCADCloudsToTest = fitPts.Select( pt => pt.GetNVector() ).ToList();

			ComparisonToy.PerformComparisonProjection( new List<PointToy>(), false, nominalCADCloudsToTest, projectionTargets,
				out var signedComparisons, cancelToken );
			cancelToken?.Token.ThrowIfCancellationRequested();

			ComparisonToy.MakeColoredCloud( comparisonCloud, signedComparisons );
			logger.Debug( $"Projecting and creating colored cloud took {stopwatch.Elapsed}" );
		}

		/// <summary>
		/// Builds a rough transform from helper point constructions whose nominal and actual are
		/// both valid PointToys. It returns null when the helper bucket is missing, when it holds
		/// no point constructions or when approximate alignment fails.
		/// </summary>
		private static NScalingTransform ComputeHelperPointsTransform( Alignment align )
		{
			InputBucket helper = align.GetHelperInputBucket();
			if( helper == null )
			{
				return null;
			}

			var possibleHelperPts = helper.GetSpecificChildToysAndDrillContainers<Construction>().Where( c => c.Behavior is PointBehavior ).ToList();
			if( possibleHelperPts.Any() == false )
			{
				return null;
			}

			var helperGtfPts =
				from pointConst in possibleHelperPts
				let nomPt = pointConst.GetNominal() as PointToy
				let actPt = pointConst.GetActualPhysicalToy() as PointToy
				where ((nomPt != null) && (actPt != null) && (nomPt.Valid == true) && (actPt.Valid == true))
				select new BestFitPoint {name = pointConst.Name, nominal = nomPt.GetNVector(), actual = actPt.GetNVector()};
			List<BestFitPoint> helperPoints = helperGtfPts.ToList();
			if( AlignmentBehavior.PerformApproximateAlignment(helperPoints, out var helperTransform, out var rfts, out var errorset, out var errMsg) == false )
			{
				return null;
			}

			logger.Info( $"Helper transform computed, {helperPoints.Count} pts, {helperTransform}" );

			return helperTransform;
		}

		static readonly ILogIt logger = LogItFactory.Instance.GetLogger( "AlignmentCloudToCADOrMesh" );
	}
}
