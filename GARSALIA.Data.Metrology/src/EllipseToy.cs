/*
 * Wraps an Ellipse geometry as a physical toy. Returning it from GetGeometry lets the PhysicalToy
 * base answer projection, direction, plane and transform queries through the ellipse. When one
 * EllipseToy is copied from another, Set calls SetPhysicalProperties, which also copies the
 * ellipse. The proximity check first drops targets whose z, in the ellipse's frame, is too large,
 * and then defers to the base with the radial offset. GetDimensionsInner lays out leader lines and
 * two axis dimensions in the ellipse's own frame.
 */
using System.Collections.Generic;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class EllipseToy : PhysicalToy, IDirection, IPlanar, IProjectionTarget, IPointReducible
	{
		private Ellipse ellipseGeom;



		public override string DescriptiveName => Strings.Ellipse;

        public Ellipse EllipseGeom { get { return ellipseGeom; } set { ellipseGeom = value; } }

        public EllipseToy()
        {
            EllipseGeom = new Ellipse();
        }

        public override GeometryBase GetGeometry()
        {
            return EllipseGeom;
        }

        /// <summary>
        /// Ellipses use the radial offset from the target offsets, where the base class uses the
        /// plain Offset.
        /// </summary>
        public override double GetAppropriateOffset(TargetOffsets offsets)
        {
            return offsets.OffsetRadial;
        }

        public EllipseToy(EllipseToy source)
        {        
            Set(source);
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
            EllipseToy entSource = source as EllipseToy;
            if (entSource != null)
            {
                // Takes the source's ellipse through MakeCopy rather than assigning its reference
                // to this toy.
                this.EllipseGeom = entSource.EllipseGeom.MakeCopy();
            }
        }


        public override double? GetProximityToFeature(TargetToy target, bool useRadialOffset)
        {
            var EllipseGeom_ = EllipseGeom;

            // Twice MajorAxis, so it serves as the full axis length used by the cutoff below.
            double majorAxis = 2.0 * EllipseGeom_.MajorAxis;

            // The target point is mapped through !Frame and only the absolute z of the result is
            // kept, so distance within the ellipse's local xy does not count here.
            var distz = Math.Abs((!EllipseGeom_.Frame * target.Point).z);
            // Example: MajorAxis 5 gives majorAxis 10; with a target offset of 1, any z above 11
            // returns null.
            if (distz > (majorAxis + target.GetTargetOffset()))
            {
                return null;
            }

            // The base is called with useRadialOffset set to true, whatever value the caller
            // passed in.
            return base.GetProximityToFeature(target, true);
        }

        protected override List<DimensionableCharacteristic> GetDimensionsInner()
        {
            var EllipseGeom_ = EllipseGeom;
            if (EllipseGeom_ == null)
            {
                // Null (not an empty list) makes GetDimensions fall back to its generic endpoint
                // and diameter dimensions.
                return null;
            }

            var result = new List<DimensionableCharacteristic>();

            //we need a uniform offset distance, so use the larger of the two axes as the overall axis length
            var majorAxis = EllipseGeom_.MajorAxis * 2.0;
            var minorAxis = EllipseGeom_.MinorAxis * 2.0;
            // Example: MajorAxis 5 and MinorAxis 3 give full axes 10 and 6, so maxAxis is 10,
            // offset is 0.5 and legLength is 1.
            var maxAxis = Math.Max(minorAxis, majorAxis);

            var offset = maxAxis * 0.05;
            var legLength = maxAxis * 0.05 * 2.0;


            //major axis 2 legs
            {
                // With the example numbers, offsetX is 5.5, legX is 6 and legY is 3. Each leader
                // runs from x 5.5 to 6.5 at y -3 or +3. Between them, a MinorAxis dimension spans
                // y -3 to 3 at x 6, all at local z 0.
                var offsetX = majorAxis / 2.0 + offset;
                var legX = offsetX + legLength / 2.0;
                var legY = minorAxis / 2.0;
                var leg1 = new DimensionableCharacteristicLeaderLine()
                {   
                    ID = DimensionableCharacteristicID.LeaderLine, 
                    ptA = EllipseGeom_.Frame * new NVector(offsetX, -legY, 0.0), 
                    ptB = EllipseGeom_.Frame * new NVector(offsetX + legLength, -legY, 0.0)
                };
                result.Add(leg1);

                var leg2 = new DimensionableCharacteristicLeaderLine()
                {   
                    ID = DimensionableCharacteristicID.LeaderLine, 
                    ptA = EllipseGeom_.Frame * new NVector(offsetX, legY, 0.0), 
                    ptB = EllipseGeom_.Frame * new NVector(offsetX + legLength, legY, 0.0)
                };
                result.Add(leg2);

                var dim = new DimensionableCharacteristicLength() { ID = DimensionableCharacteristicID.MinorAxis, ptA = EllipseGeom_.Frame * new NVector(legX, -legY, 0.0), ptB = EllipseGeom_.Frame * new NVector(legX, legY, 0.0) };
                result.Add(dim);
            }

            //minor axis 2 legs
            {
                // With the example numbers, offsetY is 3.5, legY is 4 and legX is 5. Leaders run
                // from y 3.5 to 4.5 at x -5 and +5, and a MajorAxis dimension spans x -5 to 5 at y
                // 4.
                var offsetY = minorAxis / 2.0 + offset;
                var legY = offsetY + legLength / 2.0;
                var legX = majorAxis / 2.0;
                var leg1 = new DimensionableCharacteristicLeaderLine()
                {   
                    ID = DimensionableCharacteristicID.LeaderLine, 
                    ptA = EllipseGeom_.Frame * new NVector(-legX, offsetY, 0.0), 
                    ptB = EllipseGeom_.Frame * new NVector(-legX, offsetY + legLength, 0.0)
                };
                result.Add(leg1);
                var leg2 = new DimensionableCharacteristicLeaderLine()
                {   
                    ID = DimensionableCharacteristicID.LeaderLine, 
                    ptA = EllipseGeom_.Frame * new NVector(legX, offsetY, 0.0), 
                    ptB = EllipseGeom_.Frame * new NVector(legX, offsetY + legLength, 0.0)
                };
                result.Add(leg2);

                //dimension
                var dim = new DimensionableCharacteristicLength() { ID = DimensionableCharacteristicID.MajorAxis, ptA = EllipseGeom_.Frame * new NVector(-legX, legY, 0.0), ptB = EllipseGeom_.Frame * new NVector(legX, legY, 0.0) };
                result.Add(dim);
            }

            return result;
        }
    }
}
