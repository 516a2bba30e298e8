/*
 * Measurement collects one result set from a device: info strings, a list of ProbeMeasurement
 * points, and optional cloud, scan and mesh data, with helpers that build 3D and 6D point entries.
 * MeasurementUtilities provides motion tests on streamed positions. Most of them keep the last
 * reported value in static fields, so every caller in the process shares one history. Each such
 * call both runs the test and, when it reports movement, moves that history forward.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;

using System.Security.Permissions;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// The measurement class is a typedef for a container of various
    /// results from a device or DAQ.
    /// </summary>
    [Serializable()]
    public class Measurement
    {

        public List<string> info;//Results not in the pointData and cloudData.
        public List<ProbeMeasurement> pointData;//1 to many results as single measurements.
        public NScannedPointCloud cloudData;//A list of >0 results.  Things like miking app would use this.
        /// <summary>
        /// Null when not set, as the constructor leaves it.
        /// </summary>
        public bool? isPatch; //true if this cloud is a patch, false if the cloud is a full scan cloud
        public ScanInfo scanInfo;
        public NMesh meshData;
        /// <summary>
        /// Only pointData and info start non-null, so code reading the cloud, scan, mesh and patch
        /// fields must handle null.
        /// </summary>
        public Measurement()
        {
            pointData = new List<ProbeMeasurement>();
            info = new List<string>();
            cloudData = null;
            isPatch = null;
            scanInfo = null;
            meshData = null;
        }


        /// <summary>
        /// Passing null for any optional value leaves the matching ProbeMeasurement field null.
        /// </summary>
        public void Add3dProbeMeas(NVector p3d, NUnitVector approach, DateTime? dateTime = null,
            double? temp = null, double? press = null, double? humid = null, double? rms = null) {

            var probeMeas = new ProbeMeasurement();
            probeMeas.SetPoint3d(p3d,dateTime,temp,press,humid,rms);
            probeMeas.SetApproachVector(approach);
            pointData.Add(probeMeas);
        }

        /// <summary>
        /// The 6D pose is stored first, with its metadata. The 3D point is then set to the pose
        /// translation with no metadata arguments, which keeps the values stored by SetPoint6d. The
        /// probing direction is taken from the pose Z axis.
        /// </summary>
        public void Add6dProbeMeas(NTransform p6d, NUnitVector approach, DateTime? dateTime = null,
            double? temp = null, double? press = null, double? humid = null, double? rms = null, double? rms6dRotation = null)
        {

            var probeMeas = new ProbeMeasurement();
            probeMeas.SetPoint6d(p6d, dateTime, temp, press, humid, rms, rms6dRotation);
            probeMeas.SetPoint3d(p6d.GetTranslation());
            probeMeas.SetApproachVector(approach);
            probeMeas.SetProbingDirection(p6d.GetZAxis());
            pointData.Add(probeMeas);
        }

        /// <summary>
        /// Lists the info lines followed by the point measurements.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Starting from null works because string concatenation treats null as empty, so the
            // result always begins with the Info header. Each point's text is appended as
            // returned, with no newline added.
            string strn = null;
            strn += "Info:\n";
            if (info != null)
            {
                foreach (string str in info)
                {
                    strn += (str + "\n");
                }
            }

            if (pointData != null)
            {
                if (pointData.Count > 0)
                {
                    strn += ("Meas Data:\n");
                }
                foreach (var pt in pointData)
                {
                    strn+=pt.ToString();                                  
                }
            }
            return strn;
        }
    }//end class

    /// <summary>
    /// Class that has a collection of functions to be used to analyze measurements
    /// being reported from GARSALIA based instruments.
    /// </summary>
    public class MeasurementUtilities
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Measurement");

        #region Approach Vector Analysis
        private static NVector approachPoint;
        private static NUnitVector approachVector;

        /// <summary>
        /// Returns the direction of the last move longer than minimumDistThreshold, measured from
        /// the point where that move was last recorded. For example, starting from a default point
        /// at the origin, (3,4,0) is 5 away, which is above the default 4, so it becomes the stored
        /// point and the vector points toward it. A following (4,4,0) is only 1 away and returns
        /// the same vector.
        /// </summary>
        public static NUnitVector GetApproachVector(NVector currentPosition, double minimumDistThreshold = 4)
        {
            if (currentPosition == null)
            {
                logger.Error("currentPosition is NULL in GetApproachVector");
            }
            if (approachPoint == null)
            {
                approachPoint = new NVector();
            }

            if (approachVector == null)
            {
                approachVector = new NUnitVector();
            }
            NVector diff = new NVector(currentPosition - approachPoint);
            if (diff.Length() > minimumDistThreshold)
            {
                approachPoint = currentPosition;
                approachVector = diff.ToUnitVector();
            }

            return approachVector;
        }
        #endregion Approach Vector Analysis

        #region To Be GB
        private static bool wasStable = false;

        private static long lastTicks;
        private static NVector lastPosition;

        /// <summary>
        /// Reports stable once each call's position has stayed within stableSpace of the previous
        /// call's position for stableTime seconds; any larger jump restarts the timer. Example with
        /// stableSpace 1 and stableTime 2: a jump of 3 returns false and records the time, and
        /// small moves 0.5 s later return false. A call 2.1 s after the jump returns true, and
        /// later calls keep returning true until the next jump. Because lastTicks starts at zero, a
        /// first call within stableSpace of the initial point returns true.
        /// </summary>
        public static bool IsStable(NVector currentPosition, double stableSpace, double stableTime)
        {
            if (lastPosition == null)
            {
                lastPosition = new NVector();
            }
            DateTime n = DateTime.Now;
            long curTicks = n.Ticks;
            long deltaTicks = curTicks - lastTicks;
            NVector displacement = new NVector(currentPosition - lastPosition);

            lastPosition = currentPosition;
            if (displacement.Length() > stableSpace)
            {
                lastTicks = curTicks;
                wasStable = false;
                return false;
            }
            else if (wasStable && deltaTicks < (stableTime * TimeSpan.TicksPerSecond))
            {
                return true;
            }
            else if (deltaTicks >= (stableTime * TimeSpan.TicksPerSecond))
            {
                if (!wasStable)
                {
                    lastTicks = curTicks;
                }
                wasStable = true;
                return true;
            }
            return false;
        }
        #endregion To Be GB 

        #region most recent #GB
        private static NVector last3dUpdatePosition;
        private static NAngleVector last3dUpdateRotation;


        /// <summary>
        /// The stored position changes only when true is returned, so small steps add up. For
        /// example, with tolerance 2, moving 1 along x from the start returns false, and a further
        /// move to 2.5 returns true and stores 2.5.
        /// </summary>
        public static bool Moved3dBeyondTolerance(NVector currentPosition, double update3dTolerance)
        {
            if (last3dUpdatePosition == null)
            {
                last3dUpdatePosition = new NVector();
            }
            var distanceMoved = new NVector(currentPosition - last3dUpdatePosition);
            if (distanceMoved.Length() > update3dTolerance)
            {
                last3dUpdatePosition = currentPosition;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stateless test against a point the caller supplies, logged at debug level on every call;
        /// a distance exactly equal to setDistance returns false.
        /// </summary>
        public static bool MovedFromFixed3dBySetDistance(NVector fixedPosition, NVector currentPosition, double setDistance)
        {
            var distanceMoved = new NVector(currentPosition - fixedPosition).Length();
            logger.Debug(">>>>>>>MovedFromFixed3dBySetDistance distance = " + distanceMoved.ToString() + " tol = "+setDistance.ToString());

            if (distanceMoved > setDistance)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Each axis is tested separately instead of as one combined angle, and the stored rotation
        /// changes only when true is returned.
        /// </summary>
        public static bool RotatedBeyondTolerance(NAngleVector currentRotation, double updateRotationTolerance)
        {
            if (last3dUpdateRotation == null)
            {
                last3dUpdateRotation = new NAngleVector();
            }
            // These are absolute differences, so increases and decreases beyond the tolerance both
            // count. Example, with tolerance 1: a change of rX from 0 to -5 returns true.
            var distanceMovedInRotationX = Math.Abs(currentRotation.rX - last3dUpdateRotation.rX);
            var distanceMovedInRotationY = Math.Abs(currentRotation.rY - last3dUpdateRotation.rY);
            var distanceMovedInRotationZ = Math.Abs(currentRotation.rZ - last3dUpdateRotation.rZ);
            if (distanceMovedInRotationX > updateRotationTolerance || distanceMovedInRotationY > updateRotationTolerance || distanceMovedInRotationZ > updateRotationTolerance)
            {
                last3dUpdateRotation = currentRotation;
                return true;
            }

            return false;
        }

        private static NTransform last6dUpdate;


        /// <summary>
        /// IsEqualWithinTolerance decides what counts as within tolerance. The stored pose is
        /// replaced only when that check fails, and the first call compares against a default
        /// NTransform.
        /// </summary>
        public static bool Moved6dBeyondTolerance(NTransform currentXform, double update6dTolerance)
        {
            if (last6dUpdate == null)
            {
                last6dUpdate = new NTransform();
            }
            if (last6dUpdate.IsEqualWithinTolerance(currentXform, update6dTolerance))
            {
                return false;
            }

            last6dUpdate = currentXform;
            return true;
        }

        private static List<double> lastJointAngles = new List<double>();

        /// <summary>
        /// Returns true when IsEqualWithinTolerance fails for any joint, or when the joint count
        /// differs from the stored count; both cases replace the stored angles. The first call with
        /// a non-empty list always returns true because the stored list starts empty. A null list
        /// counts as zero joints: it clears any stored angles and returns true, or returns false if
        /// none were stored.
        /// </summary>
        public static bool MovedJointsBeyondTolerance(List<double> jointAngles, double jointAngleUpdateTolerance)
        {
            bool retVal = false;

            if ((lastJointAngles?.Count ?? 0) == (jointAngles?.Count ?? 0))
            {
                for (int i = 0; i < jointAngles?.Count; i++)
                {
                    if (!lastJointAngles[i].IsEqualWithinTolerance(jointAngles[i], jointAngleUpdateTolerance))
                    {
                        retVal = true;
                    }
                }
            }
            else
            {
                if ((lastJointAngles?.Count ?? 0) != (jointAngles?.Count ?? 0))
                {
                    lastJointAngles.Clear();
                    for (int ii = 0; ii < jointAngles?.Count; ii++)
                    {
                        lastJointAngles.Add(jointAngles[ii]);
                    }
                    retVal = true;
                }
            }
            // Every stored angle is overwritten, not only the ones that changed, so the next
            // comparison is made against this whole reading.
            if (retVal)
            {
                for (int i = 0; i < jointAngles?.Count; i++)
                {
                    lastJointAngles[i] = jointAngles[i];
                }
            }
            return retVal;
        }
        #endregion most recent #GB
    }//end class MeasurementUtilities
}//end Namespace
