/*
 * Computes a rigid alignment, or a scaled one with VaryScale, from feature constructions, each
 * reduced to a single point. PerformAlignment gathers weighted nominal/actual point pairs and
 * compares the summed non-zero weight components with the degrees of freedom to classify the
 * constraints. A fit on nominals alone tests for redundancy. The method then either falls back to
 * approximate alignment or runs a guess, an unweighted fit and a final fit, optionally in the
 * frame of reference. LastConstraintSituation is reset on each call and holds the outcome
 * afterwards.
 */
using System;
using System.Diagnostics;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.CADAlignment;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class AlignmentFeaturePoints : AlignmentBehavior
	{
		public override string DescriptiveName => Strings.RPS_Alignment;

		public AlignmentFeaturePoints()
		{
			Settings = new AlignmentFeaturePointsSettings();
		}

		public AlignmentFeaturePointsSettings TypedSettings => Settings as AlignmentFeaturePointsSettings;

		public enum ConstraintSituation
		{
			Unknown,
			UnderConstrained, ExactlyConstrained, OverConstrained, RedundancyDetected, SolverFailed
		};

		public ConstraintSituation LastConstraintSituation
		{
			get => lastConstraintSituation;
			set { lastConstraintSituation = value; }
		}

		ConstraintSituation lastConstraintSituation = ConstraintSituation.Unknown;
		/// <summary>
		/// A robustness below this value marks the constraint set as redundant.
		/// </summary>
		const double robustnessFactorTolerance = 0.0001;

		private int DegreesOfFreedom()
		{
			// Seven degrees of freedom with scale and six without; missing settings count as six.
			if( TypedSettings?.VaryScale ?? false )
			{
				return 7;
			}

			return 6;
		}

		private bool IsRPSPointCapable( PhysicalToy toy )
		{
			if( toy is PlaneToy )
			{
				return true;
			}

			if( toy is IPointReducible )
			{
				return true;
			}

			return false;
		}

		private NVector GetRPSPoint( PhysicalToy toy )
		{
			// IPointReducible is checked first, so a toy that is both uses its reducible point;
			// any other toy gives null.
			if( toy is IPointReducible )
			{
				IPointReducible target = (toy as IPointReducible);
				return target.GetReduciblePoint();
			}

			if( toy is PlaneToy )
			{
				PlaneToy target = (toy as PlaneToy);
				return target.GetNVector();
			}

			return null;
		}

		public override (NScalingTransform newTransform, bool shouldAdjustInstrument) PerformAlignment(
			Alignment align,
			System.Threading.CancellationTokenSource cancelToken = null )
		{
			if( align.Active == false )
			{
				return (null, false);
			}

			LastConstraintSituation = ConstraintSituation.Unknown;

			Building building = align.GetMetrologyBuilding();
			if( building == null )
			{
				return (null, false);
			}

			InputBucket actualInput = align.GetActualInputBucket(false);
			var cubbyToyPairs = actualInput?.GetSpecificChildToysAndDrillContainersForCubbyToyPairs<Construction>();
			if( cubbyToyPairs == null || cubbyToyPairs.Count < 1 )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Missing_features );
				return (null, false);
			}

			// initialDataSet pairs each nominal with a copy of itself, testing the constraint
			// geometry only; refinedDataSet holds the real nominal/actual pairs.
			BestFitPointsToPoints initialDataSet = new BestFitPointsToPoints();
			BestFitPointsToPoints refinedDataSet = new BestFitPointsToPoints();

			int weightCount = 0;

			foreach( var cubbyToyPair in cubbyToyPairs )
			{
				Construction featureConstruction = cubbyToyPair.toy as Construction;

				// Component weights replace the default (1,1,1) and OverallWeight scales them.
				// Example: (1,1,0) with overall 2 gives (2,2,0).
				NVector weight = new NVector( 1, 1, 1 );
				WeightToyVector customWeights = cubbyToyPair.cubby.GetSpecificSingleChild<WeightToyVector>();
				if( customWeights != null )
				{
					WeightToyVector foundWeights = customWeights;
					if( foundWeights.ComponentWeights != null )
					{
						weight = new NVector( foundWeights.ComponentWeights );
					}

					if( foundWeights.OverallWeight != 1 )
					{
						weight *= foundWeights.OverallWeight;
					}

					logger.Debug( $"Custom weight: {foundWeights}" );
				}
				else
				{
					logger.Debug( $"default weight for {featureConstruction} is ({weight})" );
				}

				int nonZeroWeightCount = weight.GetNumNonZeroComponents( 14 );
				// Counted before the nominal is checked, so a feature with an invalid nominal
				// still adds to weightCount.
				weightCount += nonZeroWeightCount;

				if( nonZeroWeightCount >= 1 )
				{
					PhysicalToy nominal = featureConstruction?.GetNominalOrComputedNominal();
					if( nominal?.Valid == true )
					{
						if( IsRPSPointCapable( nominal ) )
						{
							IPointReducible ipt = (nominal as IPointReducible);
							NVector nominalPt = new NVector( GetRPSPoint( nominal ) );
							// Added before the actual is examined, so features with no valid
							// actual still take part in the constraint test.
							initialDataSet.points.Add( new BestFitPoint
							{
								name = featureConstruction.Name,
								nominal = nominalPt,
								actual = nominalPt.MakeCopy(),
								weight = weight,
								actualSourceEntity = featureConstruction
							} );


							PhysicalToy actual = featureConstruction?.GetActualPhysicalToy();
							if( actual?.Valid == true )
							{
								if( IsRPSPointCapable( actual ) )
								{
									var aipt = (actual as IPointReducible);
									{
										PointToy nptt = ipt as PointToy;
										PointToy aptt = aipt as PointToy;
										// if the nominal is constructed, apply offset effect
										if( nptt != null && aptt != null )
										{
											// Shifts the nominal along its normal by the actual
											// point's target offset, and only when both sides are
											// PointToys.
											double tolOffset = aptt.GetTargetOffset();
											if( nptt.Normal != null && tolOffset != 0 )
											{
												nominalPt += nptt.Normal * tolOffset;
												logger.Info( "Applied OFFSET to nominal point: " + featureConstruction.Name );
											}
										}
									}

									NVector actualPt = GetRPSPoint( actual );
									var pt = new BestFitPoint
									{
										name = featureConstruction.Name,
										nominal = nominalPt,
										actual = actualPt,
										weight = weight,
										actualSourceEntity = featureConstruction
									};

									refinedDataSet.points.Add( pt );
								}
							}
						}
					}
				}
			}

			int requiredDoF = DegreesOfFreedom();

			// Example: three points with weights (1,1,1) give 9 > 6, OverConstrained; two give 6,
			// ExactlyConstrained.
			LastConstraintSituation = ConstraintSituation.UnderConstrained;
			if( weightCount > requiredDoF )
			{
				LastConstraintSituation = ConstraintSituation.OverConstrained;
			}

			if( weightCount == requiredDoF )
			{
				LastConstraintSituation = ConstraintSituation.ExactlyConstrained;
			}

			// Saved so the final robustness check can restore it after a redundancy flag from the
			// nominal-only fit.
			ConstraintSituation constraintToSetAtEnd = LastConstraintSituation;
			if( (LastConstraintSituation != ConstraintSituation.UnderConstrained)
			    && (initialDataSet.RunFit() == true) )
			{
				double? robustness = initialDataSet.GetRobustness();
				if( robustness.HasValue && robustness < robustnessFactorTolerance )
				{
					LastConstraintSituation = ConstraintSituation.RedundancyDetected;
					logger.Warn( $"Constraint assessment BFT on Nominals detected redundancy!  Robustness = {robustness}" );
				}
			}


			// if fewer than 3 pt, use legacy approach (or continue using it)
			if (refinedDataSet.points.Count < 3 || weightCount < 6)
			{
				// The fallback is used when there are fewer than 3 pairs or fewer than 6 weight
				// components, and the result is flagged really rough only for fewer than 3 pairs.
				if( PerformApproximateAlignment( refinedDataSet.points, out var motion, out var fitstats, out var errSet, out var msg ) )
				{
					align.LastFitResults = fitstats;
					align.LastErrorSet = errSet;
					align.LastAlignmentWasApproximate = true;
					align.LastAlignmentWasReallyRough = refinedDataSet.points.Count < 3;

					return (motion, true);
				}
				else
				{
					align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Insufficient_Data );
					return (null, false);
				}
			}

			align.LastAlignmentWasReallyRough = false;
			align.LastAlignmentWasApproximate = false;
			// Guess and the first fit ignore weights; finalDataSet below is built without setting
			// IgnoreWeights.
			refinedDataSet.IgnoreWeights = true;

			if( refinedDataSet.Guess() == false )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Failed_to_compute_alignment );
				return (null, false);
			}

			if( refinedDataSet.RunFit() == false )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Failed_to_compute_alignment );
				LastConstraintSituation = ConstraintSituation.SolverFailed;
				return (null, false);
			}

			FitResults initialResults = refinedDataSet.GetStatistics(false);
			logger.Info( $"RPS: Initial {initialResults}" );

			// Shares the refined point list and starts from the refined transform, adding scale
			// only when VaryScale is set.
			BestFitPointsToPoints finalDataSet = new BestFitPointsToPoints()
			{
				points = refinedDataSet.points, varyScale = TypedSettings?.VaryScale ?? false,
				trans = new NScalingTransform( refinedDataSet.trans )
			};

			FrameToy frameOfRef = align.GetFrameOfReference();
			if( frameOfRef != null )
			{
				// Points are mapped into the frame before the final fit; the resulting motion is
				// mapped back below with !Frame.
				finalDataSet.MapPointsToFrameOfReference( frameOfRef.Frame );
				logger.Debug( $"RPS points mapped to {frameOfRef}" );
			}

			if( finalDataSet.RunFit() == false )
			{
				align.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Failed_to_compute_alignment );
				LastConstraintSituation = ConstraintSituation.SolverFailed;
				return (null, false);
			}

			// Redundancy is rechecked on the final fit; if none is found, the saved classification
			// replaces any earlier RedundancyDetected.
			if( LastConstraintSituation != ConstraintSituation.UnderConstrained )
			{
				double? robustness = finalDataSet.GetRobustness();
				if( robustness.HasValue && robustness < robustnessFactorTolerance )
				{
					LastConstraintSituation = ConstraintSituation.RedundancyDetected;
				}
				else
				{
					LastConstraintSituation = constraintToSetAtEnd;
				}
			}

			align.LastErrorSet = finalDataSet.GetErrorSetFromFit();
			align.LastFitResults = finalDataSet.GetStatistics(false);

			logger.Info( $"RPS: Final {align.LastFitResults}, Constraint: {LastConstraintSituation}, Robustness: {finalDataSet.GetRobustness()} " );

			align.LastErrorSet.DebugWrite();

			NScalingTransform scaleTransform;
			if( frameOfRef != null )
			{
				scaleTransform = finalDataSet.trans.GetMotionInAltFrameST( !frameOfRef.Frame );
				logger.Debug( "RPS alignment transform mapped back to world." );
			}
			else
			{
				scaleTransform = new NScalingTransform( finalDataSet.trans );
			}

			return (scaleTransform, true);
		}
		public override void MakeInputContainers( Alignment align )
		{
			// Prepares the measured-targets container for the feature inputs.
			align.GetPrescribedChildsToyOrAdd( def.PrescChildTypeIds.MeasuredTargets );
		}
		public override void PostDeserialize( Alignment align )
		{
			base.PostDeserialize( align );
			// Replaces missing settings after deserialization so TypedSettings is not null.
			if( settings == null )
			{
				settings = new AlignmentFeaturePointsSettings();
			}
		}


		static readonly ILogIt logger = LogItFactory.Instance.GetLogger( "AlignmentFeaturePoints" );
	}
}
