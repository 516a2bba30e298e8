/*
 * Models a single point with an optional normal, target offsets and probing direction, and answers
 * the geometric queries that physical toys share. Position, reducible point, transform and
 * projection are all built from Point. The offset and direction getters are virtual so that
 * TargetToy can take them from its observations instead. Criteria report the point's X, Y and Z in
 * a caller-supplied frame, while tolerance sets are not supported and stay null.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PointToy : PhysicalToy, IPointReducible, IProjectionTarget, ITolerancedCriteriaSet
    {
        public override string DescriptiveName => Strings.Point;
        NVector point;
        /// <summary>
        /// Optional. When null, proximity keeps the raw distance and guidance does not project into
        /// a plane.
        /// </summary>
        NUnitVector normal;

        /// <summary>
        /// Used only through the virtual offset accessors, which TargetToy overrides.
        /// </summary>
        TargetOffsets offsets;

        NUnitVector probingDirection;

        public NVector Point
        {
            get => point;

            set => point = value;
        }

        public NUnitVector Normal
        {
            get => normal;

            set => normal = value;
        }

        public PointToy()
        {
            // Normal, offsets and probing direction start null.
            Point = new NVector();
        }

        public PointToy( PointToy source )
        {
            Set( source );
        }

        /// <summary>
        /// Returns true only when a point was moved; a normal alone does not count.
        /// </summary>
        public override bool TransformToy( NScalingTransform deltaTransInWorld )
        {
            bool anyDeltaApplied = false;

            if ( point != null )
            {
                point = deltaTransInWorld * point;
                anyDeltaApplied = true;
            }

            if ( normal != null )
            {
                // Renormalised because a scaling transform can change the vector's length.
                normal = ( deltaTransInWorld * normal ).ToUnitVector();
            }

            return anyDeltaApplied;
        }

        public override void SetPhysicalProperties( PhysicalToy source )
        {
            base.SetPhysicalProperties( source );

            PointToy t = source as PointToy;

            if ( t != null )
            {
                // The null-conditional copies let a source with no point or normal pass null
                // through.
                Point = t.Point?.MakeCopy();
                Normal = t.Normal?.MakeCopy();
            }
        }

        public override NVector GetReduciblePoint()
        {
            return GetNVector();
        }

        public override NVector GetNVector()
        {
            return new NVector( Point );
        }

        public override NVector GetPosition()
        {
            return GetNVector();
        }

        public double GetTargetOffset()
        {
            // Falls back to zero when no offsets are set.
            return GetTargetOffsets()?.Offset ?? 0.0;
        }

        public double GetTargetOffsetRadial()
        {
            return GetTargetOffsets()?.OffsetRadial ?? 0.0;
        }

        public virtual TargetOffsets GetTargetOffsets()
        {
            return Offsets;
        }

        public virtual bool SetTargetOffsets( TargetOffsets offsets )
        {
            // Stores a copy of the caller's offsets, and null clears them; success is always
            // reported.
            Offsets = offsets == null ? null : new TargetOffsets( offsets );

            return true;
        }

        TargetOffsets Offsets { get => offsets; set => offsets = value; }

        /// <summary>
        /// Only the setter is public; reads go through the virtual GetProbingDirection.
        /// </summary>
        public NUnitVector ProbingDirection { private get => probingDirection; set => probingDirection = value; }

        public virtual NUnitVector GetProbingDirection()
        {
            return ProbingDirection;
        }

        public virtual NUnitVector GetApproachDirection()
        {
            // A plain point has no approach or instrument direction; TargetToy supplies these from
            // its latest observation.
            return null;
        }

        public virtual NUnitVector GetInstrumentDirection()
        {
            return null;
        }

        public override PointAndNormal ProjectPoint( NVector measuredPt )
        {
            // The measured point is ignored, so every projection lands on this toy's point and
            // normal.
            PointAndNormal nRes = new PointAndNormal() { point = new NVector( this.Point ) };

            nRes.normal = this.Normal?.MakeCopy();

            return nRes;
        }

        public override IList<PointAndNormal> ProjectPoints( IList<NVector> measuredPts, System.Threading.CancellationTokenSource cancelToken = null )
        {
            return this.ProjectPointsUsingSingle( measuredPts, cancelToken );
        }

        /// <summary>
        /// Returns the distance between the two points, reduced by the target's radial or plain
        /// offset only when this point has a normal. For example, points 5 apart with an offset of
        /// 1 give 4 with a normal and 5 without.
        /// </summary>
        public override double? GetProximityToFeature( TargetToy target, bool useRadialOffset )
        {
            double nProximityMetric = this.Point.Distance( target.Point );
            double targetOffset = useRadialOffset ? target.GetTargetOffsetRadial() : target.GetTargetOffset();

            if ( Normal != null )
            {
                nProximityMetric -= targetOffset;
            }

            return nProximityMetric;
        }

        public override Ray GetGuidanceVectorToNominal( TargetToy tgt )
        {
            // With a normal, this point is projected onto the plane through tgt.Point
            // perpendicular to the normal: it is moved into that plane's frame, z is zeroed, and
            // it is moved back. For example, a target at the origin with the normal along z turns
            // (3,4,5) into (3,4,0).
            if ( Normal != null )
            {
                NTransform planeInWrk = new NTransform();
                planeInWrk.SetOriginAndZAxis( tgt.Point, Normal );
                NVector dirInPlane = ( !planeInWrk ) * this.Point;
                dirInPlane.z = 0.0;
                NVector dirInWrk = planeInWrk * dirInPlane;

                return new Ray( tgt.Point, dirInWrk );
            }
            else
            {
                // Without a normal, the ray is built straight from tgt.Point and this point.
                return new Ray( tgt.Point, this.Point );
            }
        }

        public PointGroupToy GetPointGroup()
        {
            return GetFirstTypeInPathsToRoot<PointGroupToy>(null);
        }

        public override string ToString()
        {
            return string.Format( "PointToy: {0}, {1}", Name, Point );
        }

        /// <summary>
        /// Both criteria sets always read as null and discard assignments.
        /// </summary>
        public ToleranceSet CriteriaTolerances { get => null; set { } }

        public NominalOverrideSet CriteriaNominalOverrides { get => null; set { } }

        public CriteriaSet GetCriteriaSetInFrame( NTransform frameOfRef )
        {
            CriteriaSet nSet = new CriteriaSet();

            // Applying the inverse of frameOfRef expresses the point in that frame.
            NVector nPtInFrame = !frameOfRef * point;

            // An invalid toy still yields all three criteria, but with null actual values.
            if( ! Valid )
            {
                nPtInFrame = null;
            }
            
            nSet.Items.Add( new CriteriaLength { Name = Strings.X, Tag = Criteria.Type.OriginX, Actual = nPtInFrame?.x } );
            nSet.Items.Add( new CriteriaLength { Name = Strings.Y, Tag = Criteria.Type.OriginY, Actual = nPtInFrame?.y } );
            nSet.Items.Add( new CriteriaLength { Name = Strings.Z, Tag = Criteria.Type.OriginZ, Actual = nPtInFrame?.z } );

            return nSet;
        }
        
        public ToleranceSet GenerateDefaultToleranceSet( double lengthTolerance, double angleTolerance, double featureFitTolerance )
        {
            return null;
        }

        public override NTransform Transform
        {
            get
            {
                // The transform is a translation to Point, and setting it keeps only its
                // translation.
                return new NTransform(Point);
            }
            set
            {
                Point = value.GetTranslation();
            }
        }
    }
}
