/*
 * Turns a circular pattern of point-like features into angle and radius results plus angular
 * dimension arcs. Compute reads the features and optional origin buckets, picks the side (nominal
 * or actual) that more features provide as the ruling side, and finds the pattern centre either
 * from the given origin or from circle fits through the points. It builds a local cylindrical
 * frame per side, sorts the features by angle from the first one, and measures the angular gap
 * between neighbours. The gaps and radii go into PatternResults under a lock, and
 * GetCriteriaSetInFrame later reads them under the same lock to build criteria.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using GARSALIA.CADAlignment;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// Prescribed children 20, 11 and 45 hold the feature inputs, the optional origin input and the
	/// generated dimension output.
	/// </summary>
	[Serializable]
	public class CircularPatternDimensionToy : MetrologyBuildingToy, IComputable, IDirtManagement, ITolerancedCriteriaSet, ICalloutTarget
	{
		#region VarsAndProps
		static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CircularPatternDimensionToy");


		/// <summary>
		/// The plain getter can return null; the OrAdd variant creates the bucket through
		/// MakePrescribedChild.
		/// </summary>
		public InputBucket GetFeaturesBucket() => GetPrescribedChildsToy(20) as InputBucket;
		public InputBucket GetFeaturesBucketOrAdd() => GetPrescribedChildsToyOrAdd(20) as InputBucket;

		public InputBucket GetOriginBucket() => GetPrescribedChildsToy(11) as InputBucket;
		public InputBucket GetOriginBucketOrAdd() => GetPrescribedChildsToyOrAdd(11) as InputBucket;

		public Node GetDimensionNode() => GetPrescribedChildsToy(45) as Node;
		public Node GetDimensionNodeOrAdd() => GetPrescribedChildsToyOrAdd(45) as Node;

		/// <summary>
		/// When true, each arc spans neighbour to neighbour. When false, every arc starts at the
		/// first feature and arcs are stacked outward.
		/// </summary>
		private bool _relativeAngleDimensions = true;
		public bool RelativeAngleDimensions 
		{
			get => _relativeAngleDimensions;
			set => _relativeAngleDimensions = value;
		}

		/// <summary>
		/// Only takes effect together with RelativeAngleDimensions; it adds the gap from the last
		/// feature back to the first.
		/// </summary>
		private bool _closeCircle = true;
		public bool CloseCircle 
		{
			get => _closeCircle;
			set => _closeCircle = value;
		}

		/// <summary>
		/// Multiplies the largest ruling-side radius to place the arcs outside the pattern, e.g.
		/// radius 50 gives arcs at 55.
		/// </summary>
		private double _radiusFactorForDimensions = 1.1;
		public double RadiusFactorForDimensions 
		{
			get => _radiusFactorForDimensions;
			set => _radiusFactorForDimensions = value;
		}

		/// <summary>
		/// Fraction of the arc radius added per arc in absolute mode, e.g. 55 × 0.1 = 5.5.
		/// </summary>
		private double _radiusGrowthFactor = 0.1;
		public double RadiusGrowthFactor 
		{
			get => _radiusGrowthFactor;
			set => _radiusGrowthFactor = value;
		}

		private bool dirty, computationValid;
		private string reasonComputationIsInvalid;

		public bool Dirty
		{
			get => dirty;
			set => dirty = value;
		}

		public bool ComputationValid
		{
			get => computationValid;
			set => computationValid = value;
		}

		public string ReasonComputationIsInvalid
		{
			get => reasonComputationIsInvalid;
			set => reasonComputationIsInvalid = value;
		}

		#endregion


		/// <summary>
		/// Returns false, with ComputationValid left false, at the first missing input or failed
		/// step. ComputationValid becomes true only once at least one arc has been added to the
		/// dimension node.
		/// </summary>
		public bool Compute(List<SpawnedChange> spawnedChanges, System.Threading.CancellationTokenSource cancelToken = null)
		{
			ComputationValid = false;

			var metBuilding = GetMetrologyBuilding();
			if (metBuilding == null)
				return false;

			InputBucket featuresBucket = GetFeaturesBucket();
			if (featuresBucket == null)
				return false;

			List<Toy> input;
			List<Toy> inputOrigin;
			Node dimNode;
			// Both child lists are read together under this instance's lock so they come from the
			// same state.
			lock (this)
			{
				input = featuresBucket.GetChildToysAndDrillContainers();
				inputOrigin = GetOriginBucket()?.GetChildToysAndDrillContainers();
			}

			// Arcs from a previous run are removed from the building first so repeated computes
			// don't pile up dimensions.
			dimNode = GetDimensionNodeOrAdd();
			if (dimNode is not null)
			{
				foreach (Toy t in dimNode.GetChildToysAndDrillContainers())
				{
					metBuilding?.RemoveToy(t);
				}
			}

			// At least two usable features are needed to define a frame and any angle.
			List<DimItem> dims = ExtractDimensionItemsFromInput( input, out bool invalidItems );
			if ( invalidItems || dims.Count < 2 )
				return false;

			// An absent origin bucket yields an empty list rather than a failure, so the origin is
			// then fitted.
			var originItems = ExtractDimensionItemsFromInput( inputOrigin, out bool invalidInputOriginItems );
			if ( invalidInputOriginItems )
				return false;

			int nomCount = 0, actCount = 0;
			foreach (var dim in dims)
			{
				if (dim.Actual is not null)
					actCount++;
				if (dim.Nominal is not null)
					nomCount++;
			}

			// Ties go to nominal, e.g. 4 nominals and 4 actuals make nominal rule.
			bool nomRules = nomCount >= actCount;
			logger.Debug($"Nominal Rules = {nomRules}");
			//Get rid of stuff that can't be used (nullz)
			for (int i = 0; i < dims.Count; i++)
			{
				// i-- compensates for RemoveAt so the element shifted into slot i is still
				// checked.
				var dimPoint = dims[i].GetNomOrAct(nomRules);
				if( dimPoint is null )
					dims.RemoveAt( i-- );
			}

			if ( dims.Count < 2 )
				return false;

			IPointReducible actFit = null;
			IPointReducible nomFit = null;
			// More than one origin item is ambiguous and fails the compute.
			if ( originItems.Count > 0 )
			{
				if ( originItems.Count == 1 )
				{
					actFit = originItems.First().Actual;
					nomFit = originItems.First().Nominal;
				}
				else
					return false;
			}

			//if the ruling side of the given origin is there, use the given origin, else the one fitted to the pattern
			var originSource = nomRules ? nomFit : actFit;
			var otherOriginSource = !nomRules ? nomFit : actFit;

			IPointReducible actFitCenterFit = null;
			IPointReducible nomFitCenterFit = null;

			// Circles are fitted only when the given origin lacks a side. Either fitted circle may
			// be null if its side has fewer than three points.
			if ( actFit is null || nomFit is null )
				(nomFitCenterFit, actFitCenterFit) = ComputeOriginFromPattern( dims );

			//it's ok if either is null
			var chosenOrigin = nomRules ? nomFitCenterFit : actFitCenterFit;
			var altOrigin = !nomRules ? nomFitCenterFit : actFitCenterFit;

			var usableOriginSource = originSource;
			var usableOtherOriginSource = otherOriginSource;
			// If the given origin has no ruling side, both sides switch to the fitted circles,
			// even when the given origin had the other side.
			if ( usableOriginSource is null )
			{
				usableOriginSource = chosenOrigin;
				usableOtherOriginSource = altOrigin;
			}

			var origin = usableOriginSource?.GetReduciblePoint();
			if ( origin is null)
				return false;

			usableOtherOriginSource?.GetReduciblePoint();

			// Maps the ruling/other pair back to actual and nominal. When nominal rules, the other
			// source is the actual one.
			var actOriginSource = nomRules ? usableOtherOriginSource : usableOriginSource;
			var nomOriginSource = !nomRules ? usableOtherOriginSource : usableOriginSource;

			var actOriginCoord = actOriginSource?.GetReduciblePoint();
			var nomOriginCoord = nomOriginSource?.GetReduciblePoint();
			
			var coord0 = dims[0].GetNomOrAct(nomRules).GetReduciblePoint();
			var coord1 = dims[1].GetNomOrAct(nomRules).GetReduciblePoint();
			// The vectors from the origin to the first two ruling points are combined into a unit
			// vector. It serves only as the preferred normal direction for the plane fits.
			var frameDir = ((coord0 - origin) * (coord1 - origin)).ToUnitVector();

			// Each side gets its own frame from its own points and origin. The side that doesn't
			// rule may get null, which later just suppresses its values.
			var worldToNom = ComputeWorldToPattern( frameDir, nomOriginCoord, dims.Where( p => p.Nominal?.GetReduciblePoint() != null ).Select( p => p.Nominal.GetReduciblePoint() ).ToList() );
			var worldToAct = ComputeWorldToPattern( frameDir, actOriginCoord, dims.Where( p => p.Actual?.GetReduciblePoint() != null ).Select( p => p.Actual.GetReduciblePoint() ).ToList() );

			if (nomRules && worldToNom is null || !nomRules && worldToAct is null)
				return false;

			//set dims to local cylindric coords
			foreach (var dim in dims)
				dim.ComputeCylindricRepresentation(worldToNom, worldToAct);

			//Set set up angles
			var actToWorld = worldToAct is null ? null : !worldToAct;

			// dims[0] keeps AngleFromFirst 0. Its ruling point defines the frame's X axis, so the
			// others' theta is measured from it.
			for (int i = 1; i < dims.Count; i++)
				dims[i].AngleFromFirst = dims[i].GetNomOrActCylindric(nomRules).theta.UnwrapAngle360();

			//sort
			dims.Sort();

			//copy list and add first item to the end for angles;
			List<DimItem> sortedDims = new List<DimItem>();
			// With closing on, features at 0, 90, 180 and 270 produce four pairs, the last being
			// 270 → 0.
			sortedDims.AddRange(dims);
			if (CloseCircle && RelativeAngleDimensions)
				sortedDims.Add( dims.First() );

			// Uses the ruling side's cylindrical radius r of every remaining feature; all of them
			// have one after the filtering above.
			var maxRadius = dims.Max(pointReducible => pointReducible.GetNomOrActCylindric( nomRules ).r ) * RadiusFactorForDimensions;
			var offset = maxRadius * RadiusGrowthFactor;

			//dimensions
			List<CircularPatternAngles> angleResults = new List<CircularPatternAngles>();
			List<AngularDimensionToy> dimensions = new List<AngularDimensionToy>();
			// prev advances only in relative mode. Otherwise every pair starts at the first
			// feature, giving cumulative angles such as 90, 180 and 270.
			var prev = sortedDims.First();
			for (int i = 1; i < sortedDims.Count; i++)
			{
				double prevNom = prev.GetNomOrActCylindric( nomRules ).theta;
				double? prevAlt = prev.GetNomOrActCylindric( !nomRules )?.theta;
				var item = sortedDims[i];
				// The raw difference can be negative for the closing pair, e.g. 0 − 270 = −270.
				// UnwrapAngle360 maps it into its wrapped range.
				double nomDist = (item.GetNomOrActCylindric( nomRules ).theta - prevNom).UnwrapAngle360();
				double? altDist = null;
				var maybeAltDist2 = item.GetNomOrActCylindric( !nomRules );
				if( maybeAltDist2 is not null && prevAlt.HasValue )
					altDist = (maybeAltDist2.theta - prevAlt.Value).UnwrapAngle360();

				// nomDist and altDist are ruling-side and other-side gaps. This swap turns them
				// into actual and nominal angles, e.g. when nominal rules, the actual angle is
				// altDist.
				double? angle = nomRules ? altDist : nomDist;
				double? nomAngle = nomRules ? nomDist : altDist;

				angleResults.Add(new CircularPatternAngles()
				{
					NameA = prev.Name, NameB = item.Name, Angle = angle, NominalAngle = nomAngle
				});

				NVector prevPoint = prev.Actual?.GetReduciblePoint();
				NVector currPoint = nomRules ? item.Nominal?.GetReduciblePoint() : item.Actual?.GetReduciblePoint();
				// An arc is drawn only with an actual angle and actual geometry. Pairs lacking
				// these still get an angle result above.
				if (item.Actual is not null &&
				    angle.HasValue && 
				    actOriginCoord is not null && 
				    prevPoint is not null && 
				    currPoint is not null &&
				    actToWorld is not null )
				{
					string name = $"{prev.Name} - {item.Name}";
					AngularDimensionToy angularDim = new AngularDimensionToy() { Name = name, ArcGeom = { SpanDeg = angle.Value } };
					angularDim.ArcGeom.Radius = maxRadius;
					// The arc starts at the previous feature's actual point as seen from the
					// actual origin, around the Z axis of actToWorld.
					var startDir = new NUnitVector( prevPoint-actOriginCoord );

					angularDim.ArcGeom.Frame.SetOriginZAxisAndClockX( actOriginCoord, actToWorld.GetZAxis(), startDir );
					dimensions.Add( angularDim );
					// Absolute mode nests arcs, e.g. radii 55, 60.5 and 66, so they don't overlap.
					if( !RelativeAngleDimensions )
						maxRadius += offset;
				}

				if( RelativeAngleDimensions )
					prev = item;
			}

			// Each radius is measured from its own side's origin. A side without a point or origin
			// gets null.
			List<CircularPatternPoints> pointResults = dims.Select( inputDim =>
			{
				CircularPatternPoints item = new CircularPatternPoints();
				item.Name = inputDim.Name;
				item.Radius = (inputDim.Actual?.GetReduciblePoint() is not null && actOriginCoord is not null)
					? (inputDim.Actual.GetReduciblePoint() - actOriginCoord).Length()
					: default(double?);
				item.NominalRadius = (inputDim.Nominal?.GetReduciblePoint() is not null && nomOriginCoord is not null)
					? (inputDim.Nominal.GetReduciblePoint() - nomOriginCoord).Length()
					: default(double?);
				return item;
			} ).ToList();


			// Results are stored before the arc-count check, so criteria still exist when no arc
			// could be drawn.
			lock ( PatternResults )
			{
				PatternResults.AngleResults = angleResults;
				PatternResults.PatternOrigin = actOriginSource;
				PatternResults.NominalPatternOrigin = nomOriginSource;
				PatternResults.PatternPointsResults = pointResults;
			}

			if( (dimensions?.Count ?? 0 ) < 1 )
				return false;

			foreach (var dimension in dimensions)
			{
				dimension.ShowDimensions = true;
				dimNode?.AddChild( new Cubby( dimension ) );
			}

			ComputationValid = true;
			return true;
		}

		/// <summary>
		/// Returns null on any missing input or failed fit. The frame has the center as origin, the
		/// fitted plane normal as Z and the first point's direction as X; the ! result of it is
		/// returned.
		/// </summary>
		private NTransform ComputeWorldToPattern( NUnitVector frameZDir, NVector center, List<NVector> points )
		{
			if( frameZDir is null || center is null || points is null || !points.Any() )
				return null;

			var localPts = points.MakeCopy();
			// Two pattern points alone can't define a plane, so the center is added as a third
			// point.
			if( localPts.Count < 3 )
				localPts.Add( center );
			var p = new PlaneFit();
			foreach( var item in localPts )
				p.points.Add( new FitPoint( item ) );

			p.SetDesiredPlaneDirection( frameZDir );
			if( !p.Guess() || !p.RunFit() )
				return null;
			var plane = p.GetGeometryFromParams() as Plane;
			if( plane is null )
				return null;

			var cylXDir = new NUnitVector( points[0] - center );
			var worldToDimension = new NTransform();
			worldToDimension.SetOriginZAxisAndClockX( center, plane.GetDirection(), cylXDir );

			return !worldToDimension;
		}

		/// <summary>
		/// Features (20) and origin (11) are inputs; the dimensions node (45) is the output.
		/// </summary>
		public List<int> GetPrescribedInputs()
		{
			return new List<int> { 20, 11 };
		}

		public List<int> GetPrescribedOutputs()
		{
			return new List<int> { 45 };
		}

		/// <summary>
		/// Null input gives an empty list with invalidItems false. Any input that isn't
		/// point-reducible marks the whole set invalid.
		/// </summary>
		private static List<DimItem> ExtractDimensionItemsFromInput( List<Toy> inputToys, out bool invalidItems )
		{
			invalidItems = false;
			if( inputToys is null )
				return new List<DimItem>();

			var (constructions, physicalToys) = DataExtractionHelpers.GetConstructionsAndIndependantPhysicalToys( inputToys );
			bool physicalToysReducible = physicalToys.All( p => p is IPointReducible );
			bool constructionsReducible = constructions.All( p => p.GetActual() is IPointReducible );
			if( !physicalToysReducible || !constructionsReducible )
			{
				invalidItems = true;
				return new List<DimItem>();
			}

			// Constructions supply both sides. Independent physical toys supply only an actual,
			// named after the construction that makes them when there is one.
			List<DimItem> items = constructions.Select( construction => new DimItem()
			{
				Name = construction.Name,
				Actual = construction.GetActualPhysicalToy() as IPointReducible,
				Nominal = construction.GetNominalOrComputedNominal() as IPointReducible
			} ).ToList();

			items.AddRange( physicalToys.Select( physicalToy => new DimItem()
			{
				Name = physicalToy.GetConstructionWhoMakesMe()?.Name ?? physicalToy.Name,
				Actual = physicalToy as IPointReducible
			} ) );

			//drop invalid geometry, and items with nothing valid left
			for( int i = 0; i < items.Count; i++ )
			{
				var item = items[i];
				var actualToy = item.Actual as PhysicalToy;
				var nominalToy = item.Nominal as PhysicalToy;
				// An invalid side is cleared. The item is dropped only when both toys are present
				// and invalid; an item with one side cleared and the other already null stays,
				// with both sides null.
				if( actualToy?.Valid == false )
					item.Actual = null;
				if( nominalToy?.Valid == false )
					item.Nominal = null;
				if( actualToy?.Valid == false && nominalToy?.Valid == false )
					items.RemoveAt( i-- );
			}

			return items;
		}

		/// <summary>
		/// Holds one feature's two sides and their cylindrical coordinates. It sorts by
		/// AngleFromFirst.
		/// </summary>
		class DimItem : IComparable<DimItem>
		{
			public string Name;

			//use reducible so I can swap entire structs
			public IPointReducible Nominal, Actual;
			public double AngleFromFirst;
			public NVectorCylindric NominalCylindric, ActualCylindric;

			public IPointReducible GetNomOrAct( bool nominalRules )
			{
				return nominalRules ? Nominal : Actual;
			}

			public void ComputeCylindricRepresentation( NTransform worldToNom, NTransform worldToAct )
			{
				// Each side is converted only if both its transform and its point exist, otherwise
				// it is left null.
				NominalCylindric = worldToNom is not null && Nominal?.GetReduciblePoint() is not null ? new NVectorCylindric(worldToNom*Nominal.GetReduciblePoint()) : null;
				ActualCylindric = worldToAct is not null && Actual?.GetReduciblePoint() is not null ?  new NVectorCylindric(worldToAct*Actual.GetReduciblePoint()) : null;
			}

			public NVectorCylindric GetNomOrActCylindric( bool nominalRules )
			{
				return nominalRules ? NominalCylindric : ActualCylindric;
			}

			public int CompareTo(DimItem other)
			{
				return AngleFromFirst.CompareTo(other.AngleFromFirst);
			}

			public override string ToString()
			{
				return $"{Name}, angle = {AngleFromFirst}";
			}
		}

		/// <summary>
		/// Written only by Compute and read by GetCriteriaSetInFrame, both under a lock on this
		/// object.
		/// </summary>
		[Serializable]
		public class CircularPatternResults
		{
			public IPointReducible PatternOrigin, NominalPatternOrigin;
			public List<CircularPatternAngles> AngleResults = new List<CircularPatternAngles>();
			public List<CircularPatternPoints> PatternPointsResults = new List<CircularPatternPoints>();
		}

		[Serializable]
		public class CircularPatternAngles
		{
			public string NameA;
			public string NameB;
			public double? Angle;
			public double? NominalAngle;
		}

		[Serializable]
		public class CircularPatternPoints
		{
			public string Name;
			public double? Radius;
			public double? NominalRadius;
		}


		public ToleranceSet CriteriaTolerances
		{
			// The getter recreates a null field so callers never see null.
			get => criteriaTolerances ??= new ToleranceSet();
			set => criteriaTolerances = value;
		}
		private ToleranceSet criteriaTolerances = new ToleranceSet();

		public NominalOverrideSet CriteriaNominalOverrides
		{
			get => criteriaNominalOverrides ??= new NominalOverrideSet();
			set => criteriaNominalOverrides = value;
		}
		private NominalOverrideSet criteriaNominalOverrides = new NominalOverrideSet();

		private CircularPatternResults patternResults = new CircularPatternResults();
		public CircularPatternResults PatternResults
		{
			get => patternResults ??= new CircularPatternResults();
			set => patternResults = value;
		}

		/// <summary>
		/// Returns null when no angle results exist. Otherwise it emits angle criteria, centre
		/// X/Y/Z and distance in frameOfRef, per-feature radii and a diameter.
		/// </summary>
		public CriteriaSet GetCriteriaSetInFrame( NTransform frameOfRef )
		{
			lock ( PatternResults )
			{
				if ( PatternResults?.AngleResults is null || !PatternResults.AngleResults.Any() )
					return null;
				CriteriaSet dim = new CriteriaSet();
				foreach (var angle in PatternResults.AngleResults )
				{
					var angleCrit = new CriteriaAngle()
					{
						Name = angle.NameA + " - " + angle.NameB,
						Tag = Criteria.Type.PatternAngles,
						Actual = angle.Angle,
						Nominal = angle.NominalAngle
					};
					angleCrit.ComputeDelta();
					dim.Items.Add( angleCrit );
				}

				CriteriaCoordinate xyz = new CriteriaCoordinate()
				{
					Actual = PatternResults.PatternOrigin?.GetReduciblePoint(),
					Nominal = PatternResults.NominalPatternOrigin?.GetReduciblePoint()
				};
				xyz.ComputeDelta();
				// Splits the centre deviation into components expressed in the given frame plus a
				// magnitude.
				xyz.GetComponentCriteriaInFrame( frameOfRef, out var ptX, out var ptY, out var ptZ, out var mag );
				ptX.Name = Strings.Center + " " + Strings.X;
				ptX.Tag = Criteria.Type.OriginX;
				ptY.Name = Strings.Center + " " + Strings.Y;
				ptY.Tag = Criteria.Type.OriginY;
				ptZ.Name = Strings.Center + " " + Strings.Z;
				ptZ.Tag = Criteria.Type.OriginZ;
				mag.Name = Strings.Distance;
				mag.Tag = Criteria.Type.OriginMag;
				dim.Items.Add(ptX);
				dim.Items.Add(ptY);
				dim.Items.Add(ptZ);
				dim.Items.Add(mag);


				var lengths = new List<double>();
				var nomLengths = new List<double>();
				foreach ( var points in PatternResults.PatternPointsResults )
				{
					var lengthCrit = new CriteriaLength()
					{

						Name = points.Name, 
						Tag = Criteria.Type.PatternRadii, Actual = points.Radius, 
						Nominal = points.NominalRadius
					};
					lengthCrit.ComputeDelta();
					dim.Items.Add( lengthCrit );
					if( points.Radius.HasValue )
						lengths.Add( points.Radius.Value );
					if( points.NominalRadius.HasValue ) 
						nomLengths.Add( points.NominalRadius.Value );
				}
				// Each side's diameter averages only the radii present on that side. A side with
				// none leaves its diameter null.
				var actResults = lengths.Count > 0 ? new FitResults( lengths ) : null;
				var nomResults = nomLengths.Count > 0 ? new FitResults( nomLengths ) : null;

				// Twice the mean radius, e.g. radii 49.9 and 50.1 give a diameter of 100.
				var actDiameter = actResults?.Avg * 2;
				var nomDiameter = nomResults?.Avg * 2;

				var lengthDiaCrit = new CriteriaLength()
				{
					Name = Strings.Diameter, 
					Tag = Criteria.Type.Diameter, Actual = actDiameter, 
					Nominal = nomDiameter
				};
				lengthDiaCrit.ComputeDelta();
				dim.Items.Add( lengthDiaCrit );
				// Overrides are applied after every item is built, so they reach angles, centre,
				// radii and diameter alike.
				dim.ApplyNominalOverrides( CriteriaNominalOverrides );
				return dim;
			}
		}

		public ToleranceSet GenerateDefaultToleranceSet( double lengthTolerance, double angleTolerance, double featureFitTolerance )
		{
			return null;
		}

		/// <summary>
		/// Returns an empty list when there is no callout.
		/// </summary>
		public List<CalloutToy> GetMyCallouts()
		{
			List<CalloutToy> myCallouts = new List<CalloutToy>();
			var myCallout = GetCallout();
			if (myCallout is not null)
				myCallouts.Add(myCallout);
			return myCallouts;
		}

		#region PrescribedChildren

		/// <summary>
		/// Ids other than 11, 20 and 45 fall through to the base class.
		/// </summary>
		public override Cubby MakePrescribedChild( int id )
		{
			Cubby rc = null;

			if( id == 11 )
			{
				rc = new Cubby( new InputBucket { Name = Strings.Origin }, id );
				AddChild( rc, true );
			}
			else if( id == 20 )
			{
				rc = new Cubby( new InputBucket { Name = Strings.Features }, id );
				AddChild( rc, true );
			}
			else if( id == 45 )
			{
				rc = new Cubby( new Node { Name = Strings.Dimensions }, id );
				AddChild( rc, true );
			}

			rc ??= base.MakePrescribedChild( id );

			return rc;
		}

		Toy IComputable.GetPrescribedChildsToy(int id) => GetPrescribedChildsToy(id);

		Cubby IComputable.GetPrescribedChild(int id) => GetPrescribedChild(id);

		List<Cubby> IComputable.GetChildCubbies() => GetChildCubbies();

		/// <summary>
		/// Only the input buckets are created here; the dimensions node is added on demand by
		/// Compute.
		/// </summary>
		public override void MakeRequiredChildren()
		{
			GetFeaturesBucketOrAdd();
			GetOriginBucketOrAdd();
		}
		#endregion

		#region Circle point From Cloud
		/// <summary>
		/// Fits one circle through the actual points and one through the nominal points. Each fit
		/// needs three or more points and is null otherwise.
		/// </summary>
		private static (GARSALIA.Geometry.Circle originCircle, GARSALIA.Geometry.Circle altOriginCircle) ComputeOriginFromPattern(List<DimItem> pts)
		{
			var p = new CircleFit();
			var altP = new CircleFit();
			foreach (var item in pts)
			{
				var actPt = item.Actual?.GetReduciblePoint();
				if (actPt is not null)
				{
					p.points.Add(new FitPoint() { pt = actPt });
				}

				var nomPt = item.Nominal?.GetReduciblePoint();
				if (nomPt is not null)
				{
					altP.points.Add(new FitPoint() { pt = nomPt });
				}
			}

			Circle actCircle = null, nomCircle = null;
			if (p.points.Count >= 3 && p.Guess() && p.RunFit())
			{
				actCircle = p.GetGeometryFromParams() as Circle;
			}
			if (altP.points.Count >= 3 && altP.Guess() && altP.RunFit())
			{
				nomCircle = altP.GetGeometryFromParams() as Circle;
			}

			// Nominal comes first, matching the order in which Compute deconstructs the pair.
			return (nomCircle, actCircle);
		}
		#endregion
	}
}
