/*
 * Turns the observations stored in a reserved child bucket into a measured point and exposes them
 * through the point-toy interface. Offsets come from the latest observation. The probing, approach
 * and instrument directions also come from it, rotated into world by that observation's instrument
 * transform. Compute averages, in world, the points of every observation that has an instrument,
 * stores the result in Point, and records whether that succeeded. An observation can be swapped in
 * place, which queues a change packet on the building. The target can also be turned into a plain
 * PointToy that keeps its current offsets and probing direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class TargetToy : PointToy, IComputableTransformable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger( "TargetToy" );

        public override string DescriptiveName => Strings.Target;

        public TargetToy()
        {
        }

        public TargetToy( TargetToy source )
            : base( source )
        {
        }

        /// <summary>
        /// Offsets are read from the last observation, not from the field PointToy keeps. The
        /// result is null when the bucket is missing or empty.
        /// </summary>
        public override TargetOffsets GetTargetOffsets()
        {
            List<Observation> observations = GetObservations();

            return observations?.LastOrDefault()?.Offsets;
        }

        public override bool SetTargetOffsets( TargetOffsets offsets )
        {
            List<Observation> observations = GetObservations();
            bool bAnyUpdated = false;

            if ( observations == null )
            {
                return bAnyUpdated;
            }

            // Each observation gets its own copy of the offsets. Returns false when there is no
            // bucket or it holds no observations.
            foreach ( Observation obs in observations )
            {
                obs.Offsets = ( offsets == null ) ? null : new TargetOffsets( offsets );
                bAnyUpdated = true;
            }

            return bAnyUpdated;
        }

        public override NUnitVector GetProbingDirection()
        {
            List<Observation> observations = GetObservations();
            Observation obs = observations?.LastOrDefault();

            NUnitVector dir = obs?.GetProbingDirection();
            Instrument inst = obs?.GetInstrument();

            // Returns null unless the latest observation has both a probing direction and an
            // instrument.
            if ( dir == null || inst == null )
            {
                return null;
            }

            // InstTrans carries the direction from instrument to world, and the result is
            // renormalised.
            return ( inst.InstTrans * dir ).ToUnitVector();
        }

        public override NUnitVector GetApproachDirection()
        {
            List<Observation> observations = GetObservations();
            Observation obs = observations?.LastOrDefault();

            NUnitVector dir = obs?.GetApproachDirection();
            Instrument inst = obs?.GetInstrument();

            if ( dir == null || inst == null )
            {
                return null;
            }

            return ( inst.InstTrans * dir ).ToUnitVector();
        }

        public override NUnitVector GetInstrumentDirection()
        {
            List<Observation> observations = GetObservations();
            Observation obs = observations?.LastOrDefault();

            Instrument inst = obs?.GetInstrument();
            // The observation's point, normalised, is used as the direction out of the instrument.
            NVector dir = obs?.GetNVector();

            if ( dir == null || inst == null )
            {
                return null;
            }

            return ( inst.InstTrans * dir.ToUnitVector() ).ToUnitVector();
        }

        /// <summary>
        /// The observations cubby is the only declared input, and there are no declared outputs.
        /// </summary>
        public List<int> GetPrescribedInputs()
        {
            return new List<int> { ( int )TargetReservedCubbyType.OBSERVATIONS };
        }

        public List<int> GetPrescribedOutputs()
        {
            return null;
        }

        public bool ComputationValid { get; set; }

        public string ReasonComputationIsInvalid { get; set; }

        public bool Compute( List<SpawnedChange> spawnedChanges, System.Threading.CancellationTokenSource cancelToken = null )
        {
            // Starts invalid, so any path that computes nothing leaves ComputationValid false.
            ComputationValid = false;

            List<Observation> observations;
            // Only fetching the list is locked; the loop below runs on the fetched list without
            // the lock.
            lock ( this )
            {
                observations = GetObservations();
            }

            if ( ( observations != null ) && ( observations.Count > 0 ) )
            {
                List<NVector> measuredPoints = new List<NVector>();

                foreach ( var obs in observations )
                {
                    NVector dataPt = obs.GetNVector();

                    // Observations lacking a point or an instrument are skipped.
                    if ( dataPt != null )
                    {
                        Instrument inst = obs.GetInstrument();

                        if ( inst != null )
                        {
                            NVector pt = inst.InstTrans * dataPt;

                            measuredPoints.Add( pt );
                        }
                    }
                }

                if ( measuredPoints.Count > 0 )
                {
                    // For example, world points (0,0,0) and (2,0,0) average to (1,0,0).
                    Point = measuredPoints.Avg();

                    ComputationValid = true;
                }
            }

            // Returns true even when nothing was computed, so callers must check ComputationValid.
            return true;
        }

        public List<Thing> ComputeByOnlyTransformingIfPossible( SpawnedChange spawn, IList<SpawnedChange> additionalSpawnedChanges )
        {
            return null;
        }

        public override Cubby MakePrescribedChild( int id )
        {
            Cubby newCubby = null;

            if ( id == ( int )TargetReservedCubbyType.OBSERVATIONS )
            {
                // The observations cubby is created holding a new ObservationBucket; any other id
                // goes to the base class.
                newCubby = new Cubby( new ObservationBucket() { Name = Strings.Observations }, id );
            }

            if ( newCubby != null )
            {
                this.AddChild( newCubby, true );
            }
            else
            {
                newCubby = base.MakePrescribedChild( id );
            }

            return newCubby;
        }

        public Observation GetLatestObservation()
        {
            List<Observation> observations = GetObservations();

            return observations?.LastOrDefault();
        }

        public ObservationBucket GetObservationBucket()
        {
            // This lookup never adds the cubby, so it returns null on a target without one; the
            // OrAdd form below uses the find-or-add lookup.
            return GetPrescribedChildsToy( ( int )TargetReservedCubbyType.OBSERVATIONS ) as ObservationBucket;
        }

        public ObservationBucket GetObservationBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd( ( int )TargetReservedCubbyType.OBSERVATIONS ) as ObservationBucket;
        }

        public List<Observation> GetObservations()
        {
            return GetObservationBucket()?.GetObservations();
        }

        public bool ReplaceObservation( Observation existingObs, Observation newObs, bool sendPacket = true )
        {
            ObservationBucket bucket = GetObservationBucket();

            if ( bucket == null )
            {
                return false;
            }

            // The existing observation is matched against each pair's toy with ==.
            List<CubbyToyPair> observationCubbyPairs = bucket.GetSpecificChildToysAndDrillContainersForCubbyToyPairs<Observation>();

            bool bSuccess = false;

            foreach ( CubbyToyPair observationPair in observationCubbyPairs )
            {
                if ( observationPair.toy == existingObs )
                {
                    // The old observation is detached first, and the new one is removed from its
                    // current holders before it is attached here.
                    observationPair.cubby.DetachToy( false );

                    newObs.RemoveAllHoldersOfMe();

                    observationPair.cubby.AttachToy( newObs, true );

                    bSuccess = true;

                    break;
                }
            }

            if ( !bSuccess )
            {
                return false;
            }

            Building bldg = GetBuilding();

            // The packet is queued only when the target belongs to a building and sendPacket is
            // set; the result is true either way.
            if ( bldg != null && sendPacket )
            {
                MetrologyBuildingTargetObservationReplaced packet = new MetrologyBuildingTargetObservationReplaced() { target = this, oldObservation = existingObs, newObservation = newObs };
                bldg.AddChangeToQueue( packet );
            }

            return true;
        }

        public override Instrument GetSoleInstrument()
        {
            List<Observation> observations = GetObservations();

            if ( observations == null )
            {
                return null;
            }

            Instrument retVal = null;

            // An empty list returns null because retVal is never assigned. Any observation without
            // an instrument, or with an instrument that differs by != from the first, also returns
            // null.
            for ( int i = 0; i < observations.Count; i++ )
            {
                var obs = observations[ i ];

                var inst = obs.GetInstrument();

                if ( inst == null )
                {
                    //return null if any observation has a null Instrument
                    return null;
                }

                if ( i == 0 )
                {
                    retVal = inst;
                }
                else
                {
                    if ( retVal != inst )
                    {
                        //Return null if not every observation is for the SAME Instrument
                        return null;
                    }
                }
            }

            return retVal;
        }

        public PointToy DowngradeTargetToyToNewPointToy()
        {
            PointToy point = new PointToy( this );

            // The new PointToy stores, in its own fields, the offsets and the world probing
            // direction taken from the latest observation.
            point.SetTargetOffsets( this.GetTargetOffsets() );
            point.ProbingDirection = this.GetProbingDirection();

            return point;
        }

        public override string ToString()
        {
            return string.Format( "TargetToy: {0}, {1}", Name, Point );
        }
    }
}
