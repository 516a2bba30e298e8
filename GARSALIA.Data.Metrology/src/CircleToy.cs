/*
 * Represents a circle feature as a physical toy that wraps a Circle geometry object. Copying goes
 * through Set and the SetPhysicalProperties override, which duplicates the circle. Proximity
 * checks first reject targets too far out of the circle's plane, then fall back to the base method
 * with radial offsets. GetDimensionsInner builds two leader lines and a diameter dimension, with
 * every distance scaled from the radius.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CircleToy : PhysicalToy, IRadius, IPointReducible, IDirection, IPlanar, IProjectionTarget
    {
        //---
        #region IRadius

        public double Radius
        {
            // Reads and writes pass straight through to CircleGeom, so they fail if CircleGeom was
            // set to null.
            get => CircleGeom.Radius;
            set => CircleGeom.Radius = value;
        }


        #endregion

        public Circle CircleGeom
        {
            get => circleGeom;
            set => circleGeom = value;
        }

        private Circle circleGeom = new Circle();
        public CircleToy()
        {

        }

        public CircleToy(CircleToy source)
        {
            Set(source);
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
            if (source is CircleToy circleToy)
            {
                // Stores MakeCopy of the source circle, not the source instance itself.
                this.CircleGeom = circleToy.CircleGeom.MakeCopy();
            }
        }

        public override string DescriptiveName => Strings.Circle;

        public override GeometryBase GetGeometry()
        {
            return CircleGeom;
        }

        public override double GetAppropriateOffset(TargetOffsets offsets)
        {
            // Circles are offset radially rather than by any other offset kind.
            return offsets.OffsetRadial;
        }

        public override double? GetProximityToFeature(TargetToy target, bool useRadialOffset)
        {
            //Check the distance, and if it is too far away, then give up, but if it is close, then proceed to the regular method
            var featureThickness = 2.0 * CircleGeom.Radius; //this is the distance from the back to the front equivalent on a cylinder.
            // Takes the absolute z of the target point after applying !Frame. For radius 5 and a
            // target offset of 1, any point with |z| greater than 11 returns null.
            var dist = Math.Abs((!CircleGeom.Frame * target.Point).z);
            if (dist > featureThickness + target.GetTargetOffset())
            {
                return null;
            }

            // Always passes useRadialOffset true, whatever the caller gave.
            return base.GetProximityToFeature(target, useRadialOffset: true);
        }

        /// <summary>
        /// For radius 10: gap 4, arrow 2, characteristic radius 12.5. The leaders run from x=4 to
        /// x=18.5 at y=±10, and the diameter line sits at x=17.5, one half-arrow inside the leader
        /// ends.
        /// </summary>
        protected override List<DimensionableCharacteristic> GetDimensionsInner()
        {
            var circle = CircleGeom;
            if (circle is null)
            {
                return null;
            }

            var ret = new List<DimensionableCharacteristic>();

            //Let's use the dia increment as a proxy for distance between diameter line and witness lines.
            var diameter = circle.Radius * 2.0;
            var gap = diameter * 0.2;
            var diaIncrement = diameter * 0.05;
            var arrowDrawingLength = diaIncrement * 2.0;
            var characteristicRadius = circle.Radius * 1.25;

            var characteristicRadiusOffset = gap;

            var characteristicDiameter = characteristicRadiusOffset + characteristicRadius + arrowDrawingLength / 2.0;

            var leader1 = new DimensionableCharacteristicLeaderLine
            {
                ID = DimensionableCharacteristicID.LeaderLine,
                ptA = circle.Frame * new NVector(characteristicRadiusOffset, circle.Radius, 0.0),
                ptB = circle.Frame * new NVector(characteristicRadiusOffset + characteristicRadius + arrowDrawingLength,
                    circle.Radius, 0.0)
            };
            ret.Add(leader1);

            var leader2 = new DimensionableCharacteristicLeaderLine
            {
                ID = DimensionableCharacteristicID.LeaderLine,
                ptA = circle.Frame * new NVector(characteristicRadiusOffset, -circle.Radius, 0.0),
                ptB = circle.Frame * new NVector(characteristicRadiusOffset + characteristicRadius + arrowDrawingLength,
                    -circle.Radius, 0.0),
            };
            ret.Add(leader2);

            // Goes from -radius to +radius along y, so it spans the full diameter between the two
            // leaders.
            var dia = new DimensionableCharacteristicLength
            {
                ID = DimensionableCharacteristicID.Diameter,
                ptA = circle.Frame * new NVector(characteristicDiameter, -circle.Radius, 0.0),
                ptB = circle.Frame * new NVector(characteristicDiameter, circle.Radius, 0.0),
            };
            ret.Add(dia);

            return ret;
        }
    }
}
