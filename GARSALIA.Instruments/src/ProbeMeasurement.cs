/*
 * ProbeMeasurement holds one probed result: the constructor creates a 3D point and an approach
 * vector, and the optional 6D pose, probing direction, fit errors, time stamp and ambient readings
 * stay null until set. The setters take optional metadata and overwrite a field only when its
 * argument is non-null. So calling SetPoint6d and then SetPoint3d, as Measurement does, keeps the
 * metadata from the first call.
 */
using System;
using System.Security.Permissions;
using GARSALIA.Core;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// The ProbeMeasurement class is designed to be a pointer to a measurement result.  
    /// Primary result is only the point3d, but does not have to be.  The approachVector
    /// is important at least for assembly applications.
    /// </summary>
    [Serializable()]
    public class ProbeMeasurement
    {
        public ProbeMeasurement() 
        {
            point3d = new NVector();
            approachVector = new NUnitVector();
            probingDirection = null;
            point6d = null;
            rms = null;
            rms6dRotation = null;
            timeStamp = null;
            temperature = null;
            pressure = null;
            humidity = null;
        }

        public NVector point3d { get; private set; }
        public NTransform point6d { get; private set; }

        public NUnitVector probingDirection { get; private set; }

        public NUnitVector approachVector { get; private set; }

        public double? rms { get; private set; }
        public double? rms6dRotation { get; private set; }
        public DateTime? timeStamp { get; private set; }
        public double? temperature { get; private set; }
        public double? pressure { get; private set; }
        public double? humidity { get; private set; }

        /// <summary>
        /// Stores the given vector reference itself, so later changes to that object show here.
        /// Null metadata arguments leave earlier values unchanged.
        /// </summary>
        public void SetPoint3d(NVector p, DateTime? dateTime = null, double? temp = null, double? press = null, double? humid = null, double? _rms = null){
            point3d = p;
            if (dateTime != null) { 
                timeStamp = dateTime.Value;       
            }
            if (temp != null) {
                temperature = temp.Value;
            }
            if (press != null) {
                pressure = press.Value;
            }
            if (humid != null) {
                humidity = humid.Value;
            }
            if (_rms != null) {
                rms = _rms.Value;
            }
        }
        /// <summary>
        /// Adds the 6dof outcome to the probe measurement object.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="dateTime"></param>
        /// <param name="temp"></param>
        /// <param name="press"></param>
        /// <param name="humid"></param>
        /// <param name="_rms"></param>
        /// <param name="_rms6dRotation"></param>
        public void SetPoint6d(NTransform t, DateTime? dateTime = null, double? temp = null, double? press = null, double? humid = null, double? _rms = null, double? _rms6dRotation = null)
        {
            // A new NTransform is constructed from t instead of storing t itself.
            point6d = new NTransform(t);
            if (dateTime != null){
                timeStamp = dateTime.Value;
            }
            if (temp != null){
                temperature = temp.Value;
            }
            if (press != null){
                pressure = press.Value;
            }
            if (humid != null){
                humidity = humid.Value;
            }
            if (_rms != null){
                rms = _rms.Value;
            }
            if (_rms6dRotation != null) {
                rms6dRotation = _rms6dRotation.Value;
            }
        }

        public void SetProbingDirection(NUnitVector pd) {
            // Like SetPoint6d, this builds a new instance from the argument, while
            // SetApproachVector keeps the reference it is given.
            probingDirection = new NUnitVector(pd);
        }


        public void SetApproachVector(NUnitVector av) {
            approachVector = av;
        }

        /// <summary>
        /// Prints the 6D pose when one has been set and otherwise the 3D point; the other fields
        /// are left out.
        /// </summary>
        public override string ToString()
        {
            String retVal;
            if (point6d != null){
                retVal = point6d.ToString();
            }
            else{
                retVal = point3d.ToString();
            }
            return retVal;
        }
    }
}
