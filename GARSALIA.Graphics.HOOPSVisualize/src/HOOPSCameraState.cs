/*
 * Holds a camera snapshot in the CameraState base fields: field width and height, near limit,
 * position, target and up vector. The first constructor takes these values directly. The second
 * reads them from a HOOPS CameraKit and converts the HPS point and vector types into the program's
 * own vector types.
 */
using System;
using HPS;

using GARSALIA;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    [Serializable]
    internal class HOOPSCameraState : CameraState
    {
        public HOOPSCameraState(double fieldWidth, double fieldHeight, double nearLimit,
                                NVector position, NVector target, NUnitVector upVector)
        {
            _fieldWidth = fieldWidth;
            _fieldHeight = fieldHeight;
            _nearLimit = nearLimit;
            // The constructor builds new vector objects from the arguments and does not store the
            // caller's references.
            _position = new NVector(position);
            _target = new NVector(target);
            _upVector = new NUnitVector(upVector);
        }

        public HOOPSCameraState(CameraKit cam)
        {
            // HPS hands back the field and near limit as floats, and they are widened to double
            // when stored.
            cam.ShowField(out float fieldWidth, out float fieldHeight);
            _fieldWidth  = fieldWidth;
            _fieldHeight = fieldHeight;
            cam.ShowNearLimit(out float nearLimit);
            _nearLimit  = nearLimit;
            cam.ShowPosition(out HPS.Point p);
            _position = p.GetNVector();
            cam.ShowTarget(out HPS.Point t);
            _target = t.GetNVector();
            cam.ShowUpVector(out Vector v);
            // The up vector comes back from HPS as a plain Vector and is stored as a unit vector
            // through GetNUnitVector.
            _upVector = v.GetNUnitVector();
        }
    }
}
