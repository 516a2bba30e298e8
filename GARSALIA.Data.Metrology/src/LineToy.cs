/*
 * Wraps a Line geometry as a physical toy. GetGeometry exposes the line to the base class's ray,
 * direction and projection queries, and Length reads and writes straight through to the line. Its
 * dimension layout measures along the line's local z axis.
 */
using System.Collections.Generic;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
	public class LineToy : PhysicalToy, IDirection, IRay, IProjectionTarget, ILength
	{
        private Line lineGeom;



        public override string DescriptiveName => Strings.Line;

        public Line LineGeom { get { return lineGeom; } set { lineGeom = value; } }

        public LineToy()
        {
            LineGeom = new Line();
        }

        public LineToy(LineToy source)
        {
            Set(source);
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
            LineToy entSource = source as LineToy;
            if (entSource != null)
            {
                // Takes the source's line through MakeCopy rather than assigning its reference.
                this.LineGeom = entSource.LineGeom.MakeCopy();
            }
        }

        public override GeometryBase GetGeometry()
        {
            return LineGeom;
        }

        public double Length
        {
            get { return LineGeom.Length; }
            set { LineGeom.Length = value; }
        }

        protected override List<DimensionableCharacteristic> GetDimensionsInner()
        {
            var LineGeom_ = LineGeom;
            if (LineGeom_ == null)
            {
                return null;
            }

            var result = new List<DimensionableCharacteristic>();

            // Offset and leg length are fixed values in frame units and do not scale with the
            // line's length.
            var offset = 0.1;
            var legLength = .25;

            // Example: 0.1 + 0.25 / 2 = 0.225, so the dimension sits midway along the leaders,
            // which run from x 0.1 to 0.35.
            var offsetX = offset + legLength / 2.0;

            var leg1 = new DimensionableCharacteristicLeaderLine(){ID = DimensionableCharacteristicID.LeaderLine, ptA = LineGeom_.Frame * new NVector(offset, 0.0, 0.0), ptB= LineGeom_.Frame * new NVector(offset + legLength, 0.0, 0.0)};
            result.Add(leg1);
            // The second leader is placed at local z = Length, so the dimension spans z 0 to
            // Length in the line's frame.
            var leg2 = new DimensionableCharacteristicLeaderLine(){ID = DimensionableCharacteristicID.LeaderLine,  ptA= LineGeom_.Frame * new NVector(offset, 0.0, LineGeom_.Length), ptB= LineGeom_.Frame * new NVector(offset + legLength, 0.0, LineGeom_.Length)};
            result.Add(leg2);

            //dimension
            var dim = new DimensionableCharacteristicLength(){ID = DimensionableCharacteristicID.Length, ptA = LineGeom_.Frame * new NVector(offsetX, 0.0, 0.0), ptB = LineGeom_.Frame * new NVector(offsetX, 0.0, LineGeom_.Length)};
            result.Add(dim);                                 
            

            return result;
        }
    }
}
