using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// This class keeps track of how far and in what direction to move a label. 
    /// </summary>
    [Serializable]
    public class LabelDragHelper : RefreshableVmBase, ISerializable, ILabelInfo
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LabelDragHelper");

        private IFacade _facade;
        private PhysicalToy _toy;

        private int _obIdx;

        /// <summary>
        /// Looked up from _toy and _obIdx on every access. After deserialization _toy stays null
        /// until Restore is called.
        /// </summary>
        DimensionableCharacteristic DimensionCharacteristic => AdjustDimensionableCharacteristicCommand.GetDimensionableCharacteristic(_toy, _obIdx);

        /// <summary>
        /// Fraction along the characteristic where the label sits: 0 = start, 1 = end. New labels
        /// start in the middle.
        /// </summary>
        private double _currentOffset = 0.5;

        private NVector CurrentStartPos { get; set; } = new NVector();
        private NVector CurrentEndPos { get; set; } = new NVector();

        public LabelDragHelper(IFacade facade, PhysicalToy toy, int obIdx)
        {
            _facade = facade;
            _toy = toy;
            _obIdx = obIdx;
        }

        /// <summary>
        /// Facade and toy are not serialized, so they must be reattached here after loading.
        /// </summary>
        public void Restore(IFacade facade, PhysicalToy toy)
        {
            _facade = facade;
            _toy = toy;
        }

        #region Serialization

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the offset and index are persisted. The keys must match the ones read in the
            // deserialization constructor.
            info.AddValue("CurrentOffset", _currentOffset);
            info.AddValue("ObIdx", _obIdx);
        }

        // The special constructor is used to deserialize values.
        protected LabelDragHelper(SerializationInfo info, StreamingContext context)
        {
            info.GetValue("CurrentOffset", out _currentOffset );
            info.GetValue("ObIdx", out _obIdx);
        }

        #endregion


        public double CurrentOffset
        {
            get { return _currentOffset; }
            set
            {
                if (value == _currentOffset)
                    return;
                _currentOffset = value;
            }
        }

        /// <summary>
        /// This routine handles updating the end-offset (text orientation in measurement room) of the label or dimension meshes based on the
        /// length or angle of the dimension.
        /// </summary>
        /// <param name="newEndPos">The new position of the end-position of the characteristic (length end or angle end look side for lengths and angles).</param>
        /// <param name="selRay">The selection ray is needed for many of the calculations. The 3d position is project against the length distance, 
        /// and the projection against the selection ray is used for the angles.</param>
        public double GetNewOffset(NVector newEndPos, Ray selRay)
        {
            double newOffset = 0.0;

            if (DimensionCharacteristic is DimensionableCharacteristicLength dimLength)
            {
                var rayLine = new Line();
                rayLine.Set(selRay);

                var baseLine  = new Line(dimLength.ptA, dimLength.ptB );

                LineFactory.MakeLine(baseLine, rayLine, out var intSecLine, out var intSecResult );

                // The first end point of the resulting line is taken as the point on the base
                // line.
                intSecLine.GetEndPoints( out var intPtBase, out _);

                var lenAtIntPt = baseLine.GetRay().DistanceAlongRayToPoint(intPtBase);

                // A zero-length base line leaves the offset at 0 instead of dividing by zero.
                // Example: length 10, point 4 along gives 0.4.
                if (baseLine.Length > 0)
                    newOffset = lenAtIntPt / baseLine.Length;

                // Clamp so the label never leaves the span of the length.
                if (newOffset <= 0)  // if selected before the low side of length
                    newOffset = 0;

                if (newOffset > 1) // if selected past end of length
                    newOffset = 1;

            }  // if ( DimensionCharacteristic is DimensionableCharacteristicLength dimLength )

            if (DimensionCharacteristic is DimensionableCharacteristicAngle dimAngle)
            {
                // we'll build a dummy arc for all calculations
                var refArc = new Arc { Radius = dimAngle.Radius, Frame = dimAngle.Frame, SpanDeg = dimAngle.EndAngle };

                var selPosArcLocal = !refArc.Frame * newEndPos;

                // Atan2 gives radians in -π..π, and dividing by π/180 converts to degrees.
                // Example: local (0, 1) gives 90.
                var newProjAngle = Math.Atan2(selPosArcLocal.y, selPosArcLocal.x) / (Math.PI / 180.0);

                newProjAngle = newProjAngle.UnwrapAngle360();

                // assume the selection point is on the desired side .. if so, move the label down an amt proportional by the %   (0 = at start, 1 = at end, 0.5 = in middle)
                if (refArc.SpanDeg.IsZeroWithinTolerance(1e-14))
                    newOffset = 0;
                else
                    newOffset = newProjAngle / refArc.SpanDeg;

                // Outside the arc, snap to whichever end is nearer: the distance past the end
                // versus the distance back to the start. Example: span 90, angle 120 gives 30
                // versus 120, so the offset is 1.
                if (newOffset < 0 || newOffset > 1) // if angle is outside arc...
                {
                    // convert the angle to the -180 to +180
                    var on360Side = Math.Abs( newProjAngle - refArc.SpanDeg);
                    var onNeg180Side = Math.Abs( newProjAngle.UnwrapAngle180());

                    if (on360Side < onNeg180Side)
                        newOffset = 1;
                    else
                        newOffset = 0;
                }
            } // if ( DimensionCharacteristic is DimensionableCharacteristicAngle dimAngle )

            return newOffset;
        }

    }
}
