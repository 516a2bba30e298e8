using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

using GARSALIA.CAD;
using GARSALIA.CADAlignment;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Optimization;
using GARSALIA.Meshing;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// Quick alignment behavior. Fewer than 6 input points with 1 to 3 matched constructions give
	/// an approximate fit. Otherwise a point-to-point fit, when possible, seeds a point-to-object
	/// best fit.
	/// </summary>
	[Serializable]
	public class AlignmentQuickAlign : AlignmentBehavior
	{
		/// <summary>
		/// Logged before being set, so the log shows whether an earlier run had already succeeded.
		/// </summary>
		private bool wasAlignedSuccessfullyOnce;
		#region AlignmentBehavior Overrides
		public override string DescriptiveName => Strings.Quick_Alignment;

		public AlignmentQuickAlign()
		{
			Settings = new AlignmentQuickAlignSettings();
		}

		public AlignmentQuickAlignSettings TypedSettings => Settings as AlignmentQuickAlignSettings;
		public override (NScalingTransform newTransform, bool shouldAdjustInstrument) PerformAlignment(Alignment align, CancellationTokenSource cancelToken)
		{
			if (!align.Active)
			{
				return (null, false);
			}

			// This must run before the results are cleared below. Non-approximate results left
			// from a previous run count as an earlier success.
			if (align.LastFitResults != null && !align.LastAlignmentWasApproximate)
			{
				wasAlignedSuccessfullyOnce = true;
			}

			// Clear out fit results in case they were loaded from file or stale.
			align.LastFitResults = null;

			// Also clear out any results from last alignment too
			align.LastErrorSet = null;
			errorVectors.Clear();

			// A missing actual bucket fails without setting ReasonComputationIsInvalid.
			InputBucket actualInputBucket = align.GetActualInputBucket();
			if (actualInputBucket == null)
			{
				return (null, false);
			}

			List<Toy> childToys = actualInputBucket.GetChildToysAndDrillContainers();
			List<Construction> constructionList = childToys.GetSpecificToys<Construction>();
			// Only point constructions are kept, mapped to their actual PointToy.
			List<PointToy> constructionPoints = constructionList?.Where(construction => construction.Behavior is PointBehavior)
																 .Select(construction => construction.GetActualPhysicalToy())
																 .OfType<PointToy>().ToList();
			// Invalid targets are dropped here, so they never reach the object fit.
			IEnumerable<TargetToy> targetToys = childToys.GetSpecificToys<TargetToy>().Where(tgt => tgt.Valid);
			var regularPoints = constructionPoints.Concat(targetToys).ToList();
			if (regularPoints.Count < 1)
			{
				// Make a construction and add "points", or drag in door jamb targets from the Teaching tray.
				align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
				return (null, false);
			}

			bool onlyDoPointFit = regularPoints.Count >= 6;// There is enough data to do full Trans+Rot fit.  Yes I am ignoring the minimum of 7, but the first iteration is Trans + Rot fit, which really only requires 4 points, not 6.

			// After we access a thing, we have to make sure that someone didn't DELETE the thing from the DOM.
			if (cancelToken != null)
			{
				cancelToken.Token.ThrowIfCancellationRequested();
			}

			BestFitPointsToPoints pointFit = null;
			var ptToUserStatsEntityMap = new List<Tuple<PointToy, string, object>>();
			var pointAndNormals = new List<ObjFitPoint>();

			if ((constructionList?.Count ?? 0) > 0)
			{
				pointFit = new BestFitPointsToPoints();
				NVector weight = new NVector(1, 1, 1);   // XYZ of the point represent weights that can be applied to each coord, so you can relegate z to a nominal fit, which forgoes some of the expensive 'rotation' parts in the optimization.
				foreach (var construction in constructionList)
				{
					if (construction.Behavior is PointBehavior)
					{
						var nominalPointToy = construction.GetNominal() as PointToy;
						var actualPointToy = construction.GetActualPhysicalToy() as PointToy;
						if (nominalPointToy != null && actualPointToy != null && nominalPointToy.Valid && actualPointToy.Valid)
						{
							// Fit from Nominal -> Actual
							NVector nomPt = nominalPointToy.Point.MakeCopy();
							// The nominal is pushed out along its normal by the target offset.
							// Nominal (10,0,0), normal (0,0,1) and offset 2 give (10,0,2).
							if (actualPointToy.GetTargetOffset() > 0 && nominalPointToy.Normal != null)
							{
								nomPt += nominalPointToy.Normal * actualPointToy.GetTargetOffset();
							}
							var bp = new BestFitPoint()
							{
								name = construction.Name,
								nominal = nomPt,
								actual = actualPointToy.Point,
								weight = weight,
							};

							pointFit.points.Add(bp);
							// Lets the object fit below label each actual point with its
							// construction's name and entity instead of the raw point.
							ptToUserStatsEntityMap.Add(new Tuple<PointToy, string, object>(actualPointToy, construction.Name, construction));// So we can get a fit stats item for the object fit below, so we can get a better vector to make the vector group controls.
							var pn = new ObjFitPoint()
							{
								name = construction.Name,
								point = actualPointToy.Point,
								offset = actualPointToy.GetTargetOffset(),
								sourceEntity = construction,
							};

							// Only points whose nominal has a normal can serve in the
							// point-and-normal fallback used when there is nothing to project to.
							if (nominalPointToy.Normal != null)
							{
								pn.nominalPtAndNormal = new PointAndNormal(nominalPointToy.Point, nominalPointToy.Normal);
								pointAndNormals.Add(pn);
							}
						}
					}
				}

				// The approximate path runs only with 1 to 3 matched constructions and fewer than
				// 6 regular points. At 6 or more, the full fit path is used.
				if (pointFit.points.Count > 0 && pointFit.points.Count <= 3 && !onlyDoPointFit)
				{
					// Try to do a "more-stable" quick transform if we don't have enough points for the "better" point transform.
					// Stuff gets unstable with only one or two points, since there are degrees of freedom that don't get determined from just two points.
					if (PerformApproximateAlignment(pointFit.points, out var finalTrans, out var pointCloudToCAD_FitResults, out var errorSet, out var reasonAlignmentFailed))
					{
						int inputsCount = 0, outputsCount = 0;
						// Evaluates the fit system at the approximate transform so the error set
						// and statistics describe that transform, not an unfitted one.
						pointFit.GetSystemSize(out inputsCount, out outputsCount);
						var outputsArray = new double[outputsCount];
						pointFit.trans = finalTrans.MakeCopy();
						pointFit.EvaluateSystem(outputsArray, false, cancelToken);
						align.LastErrorSet = BestFitPointsHelper.GetErrorSetFromFit(pointFit);
						align.LastFitResults = pointFit.GetStatistics(true);
						align.LastAlignmentWasApproximate = true;
						// With one or two points some degrees of freedom are undetermined, so the
						// result is flagged as really rough.
						align.LastAlignmentWasReallyRough = pointFit.points.Count < 3;

						return (finalTrans, true);
					}
				}
			}

			// Reset here because this path produces a full fit. The approximate path sets the
			// rough flag from its own point count.
			align.LastAlignmentWasReallyRough = false;

			if (pointFit != null)
			{
				bool didFit = false;
				// A point-to-point fit needs at least 3 matched points. With fewer, or on Guess or
				// RunFit failure, pointFit becomes null and the object fit starts without a seed.
				if (pointFit.points.Count >= 3 /* <- Can do "better" point transform. */)
				{
					if (pointFit.Guess() && pointFit.RunFit(cancelToken))
					{
						didFit = true;

						logger.Info($"QuickAlign - point to point Buck: {pointFit.GetStatistics(false)}, Transform: {pointFit.trans}");
					}
				}

				if (!didFit)
				{
					pointFit = null; // fit failed.
				}
			}

			if (cancelToken != null)
			{
				cancelToken.Token.ThrowIfCancellationRequested();
			}

			// Now do an object to point fit.
			var objFitPoints = new List<ObjFitPoint>();
			foreach (PointToy regularPoint in regularPoints)
			{
				if (regularPoint.Valid)
				{
					string name = regularPoint.Name;
					object sourceEntity = regularPoint;
					// Try to find a mapping in the fit stats above ^^...
					var user = ptToUserStatsEntityMap.FirstOrDefault(t => t.Item1 == regularPoint);
					if (user != null)
					{
						name = user.Item2;
						sourceEntity = user.Item3;
					}

					objFitPoints.Add(new ObjFitPoint() { name = name, point = regularPoint.Point, offset = regularPoint.GetTargetOffset(), sourceEntity = sourceEntity });
				}
			}

			// Without a point-fit seed, the object fit needs at least 6 points on its own.
			if (pointFit == null && objFitPoints.Count < 6)
			{
				align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
				return (null, false);
			}

			// With a seed but only 3 to 5 points, the result is still marked approximate.
			if (objFitPoints.Count < 6)
			{
				align.LastAlignmentWasApproximate = true;
			}
			else
			{
				align.LastAlignmentWasApproximate = false;
			}

			ProjectionBundle projectionCache = null;
			var nominalBucket = align.GetNominalInputBucket();
			if (nominalBucket != null)
			{
				var things = nominalBucket.GetSpecificChildToysAndDrillContainers<IProjectionTarget>();
				if (things?.Count > 0)  // The nominal bucket could be empty if we are aligning an ad-hoc scan or cut section without a nominal.
				{
					projectionCache = new ProjectionBundle(things);
				}
			}

			if (projectionCache == null)
			{
				// We don't have nominal stuff.  See if we want to do it this way.  Otherwise fail.
				if (TypedSettings.AllowPointNormalNominalsInsteadOfProjection)
				{
					// The fallback replaces the object points with pointAndNormals, so it needs 6
					// of those rather than 6 object points.
					if (pointAndNormals.Count < 6)
					{
						// Well, that won't work either.
						align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Nothing_to_project_to);
						return (null, false);
					}
				}
				else
				{
					align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Nothing_to_project_to);
					return (null, false);
				}
			}

			if (cancelToken != null)
			{
				cancelToken.Token.ThrowIfCancellationRequested();
			}

			var bestFit = new FitPointsToObjects(objFitPoints, projectionCache);
			if (projectionCache == null)
			{
				// In this mode the points come from constructions with nominal normals only.
				// Targets are not used.
				bestFit.Points = pointAndNormals;
				bestFit.UsePointAndNormalInsteadOfProjection = true;
			}

			if (pointFit != null)
			{
				// Copied, so the object fit starts from the point-fit transform without changing
				// pointFit's own.
				bestFit.FitTrans = pointFit.trans.MakeCopy();
			}

			var timer = Stopwatch.StartNew();
			if (!bestFit.RunFit(cancelToken))
			{
				align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Failed_to_compute_alignment);
				return (null, false);
			}

			NScalingTransform finalTransform = bestFit.FitTrans;
			align.LastFitResults = bestFit.GetStatistics();
			align.LastErrorSet = BestFitPointsHelper.GetErrorSetFromFit(bestFit);

			// Also make the vectors for the linear controls, that CAD makes.
			var vectorList = new List<VectorGroupItem>();
			// Vectors are made only for points that have both probe offset input and result.
			foreach (var pt in bestFit.Points)
			{
				//Compute the vector for the fit

				if (pt.probeOffsetInput != null && pt.probeOffsetResult != null)
				{
					var vgi = new VectorGroupItem(pt.probeOffsetInput, pt.probeOffsetResult) { SourceEntity = pt.sourceEntity };
					vectorList.Add(vgi);
				}
			}

			// Replaces the error vectors in one step, so no vectors from an earlier run survive a
			// successful fit.
			errorVectors.ReplaceWith(vectorList);
			MakeVectorGroupIfNeeded(align);

			logger.Info($"QuickAlign - took: {timer.Elapsed}, point to object fit: {align.LastFitResults}, {wasAlignedSuccessfullyOnce}");

			wasAlignedSuccessfullyOnce = true;
			return (finalTransform, true);
		}

		public override bool OnVectorGroupOptionEnabled(Alignment align)
		{
			// Returns false only when the list exists and is empty.
			if (errorVectors?.Any() == false)
			{
				return false;
			}

			MakeVectorGroupIfNeeded(align);

			return true;
		}

        public override void PostDeserialize(Alignment align)
        {
            base.PostDeserialize(align);// Call base first.
            // Deserialized data may carry no settings. Without this, TypedSettings would be null
            // when PerformAlignment reads it.
            if (settings == null)
            {
                settings = new AlignmentQuickAlignSettings();
            }
        }
        #endregion

        #region Privates
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(AlignmentQuickAlign));
		#endregion
	}

	[Serializable]
	public class AlignmentQuickAlignSettings : AlignmentSettingsBase
	{
		#region Settings
		public bool AllowPointNormalNominalsInsteadOfProjection;
		#endregion

		#region Constructors
		public AlignmentQuickAlignSettings()
		{
			SetDefaults();
		}

		public AlignmentQuickAlignSettings(AlignmentQuickAlignSettings source)
		{
			Set(source);
		}
		#endregion

		#region Methods
		public void Set(AlignmentQuickAlignSettings source)
		{
			base.Set(source);
			AllowPointNormalNominalsInsteadOfProjection = source.AllowPointNormalNominalsInsteadOfProjection;
		}

		/// <summary>
		/// Runs before the fields are read, so data saved without
		/// AllowPointNormalNominalsInsteadOfProjection keeps the default of false.
		/// </summary>
		[OnDeserializing]
		protected void SetDefaults(StreamingContext c = new StreamingContext())
		{
			base.SetDefaults(c);
			AllowPointNormalNominalsInsteadOfProjection = false;
		}
		#endregion
	}
}
