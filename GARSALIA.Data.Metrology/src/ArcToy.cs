/*
 * Represents a measured or nominal arc feature as a physical toy that wraps an Arc geometry object
 * and exposes its radius. The copy constructor goes through Set, which reaches the
 * SetPhysicalProperties override, so the arc is duplicated rather than shared. GetDimensionsInner
 * turns the arc into three drawing annotations: a span-angle arc placed just outside the geometry,
 * and two leader lines at the start and end angles.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ArcToy : PhysicalToy, IRadius, IPointReducible, IDirection, IPlanar, IProjectionTarget
    {
        public override string DescriptiveName => Strings.Arc;

        public Arc ArcGeom
        {
            get => arcGeom;
            set => arcGeom = value;
        }

        public override GeometryBase GetGeometry()
        {
            return ArcGeom;
        }

        /// <summary>
        /// Starts as a default Arc, so ArcGeom is non-null on a new toy unless a caller assigns
        /// null.
        /// </summary>
        private Arc arcGeom = new Arc();
        public ArcToy()
        {
        }
        public ArcToy(ArcToy source)
        {
            Set(source);
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
            // Only an ArcToy source carries arc geometry; for any other physical toy, only the
            // base properties are copied.
            if (source is ArcToy arcToy)
            {
                // Stores MakeCopy of the source arc, not the source instance itself, so the two
                // toys do not share geometry.
                this.ArcGeom = arcToy.ArcGeom.MakeCopy();
            }
        }

        //-------
        #region ICircle

        public double Radius
        {
            get => ArcGeom.Radius;
            set => ArcGeom.Radius = value;
        }

        /// <summary>
        /// Returns null, not an empty list, when there is no arc; otherwise returns exactly three
        /// characteristics, in the order span, begin leader, end leader.
        /// </summary>
        protected override List<DimensionableCharacteristic> GetDimensionsInner()
        {
            var arc = ArcGeom;
            if (arc is null)
            {
                return null;
            }

            var ret = new List<DimensionableCharacteristic>();

            var begAngle = 0.0; //deg
            //Let's always make the left-hand (beg) line horizontal and then we can rotate the arc if we have to
            var endAngle = begAngle + arc.SpanDeg;

            // All offsets scale with the radius. For radius 10: gap 0.5, arrow length 1.5, so the
            // span arc is drawn at radius 11.25, midway along leaders that run from 10.5 to 12.0.
            var gap = arc.Radius * 0.05;
            var arrowDrawingLength = gap * 3.0;
            var characteristicRadius = arc.Radius + gap + arrowDrawingLength / 2.0;

            var span = new DimensionableCharacteristicAngle
            {
                ID = DimensionableCharacteristicID.SpanAngle,
                Frame = new NTransform(arc.Frame),
                Radius = characteristicRadius,
                StartAngle = begAngle,
                EndAngle = endAngle
            };
            ret.Add(span);

            var begLine = new DimensionableCharacteristicLeaderLine
            {
                ID = DimensionableCharacteristicID.LeaderLine,
                ptA = arc.Frame * new NVectorCylindric(arc.Radius + gap, begAngle, 0.0).GetCartesian(),
                ptB = arc.Frame * new NVectorCylindric(arc.Radius + gap + arrowDrawingLength, begAngle, 0.0).GetCartesian()
            };
            ret.Add(begLine);

            var endLine = new DimensionableCharacteristicLeaderLine
            {
                ID = DimensionableCharacteristicID.LeaderLine,
                ptA = arc.Frame * new NVectorCylindric(arc.Radius + gap, endAngle, 0.0).GetCartesian(),
                ptB = arc.Frame * new NVectorCylindric(arc.Radius + gap + arrowDrawingLength, endAngle, 0.0).GetCartesian()
            };
            ret.Add(endLine);

            return ret;
        }

        #endregion
    }
}
