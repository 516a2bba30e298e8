/*
 * Wraps a Sphere geometry as a physical toy that exposes its radius. It builds a diameter
 * annotation from two leader lines touching the top and bottom of the sphere in its frame, with
 * the diameter label drawn between them. Copying from another SphereToy replaces the geometry with
 * that toy's MakeCopy result.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class SphereToy : PhysicalToy, IRadius, IPointReducible, IProjectionTarget
    {
        public override string DescriptiveName => Strings.Sphere;

        Sphere sphereGeom;

        public Sphere SphereGeom
        {
            get => sphereGeom;

            set => sphereGeom = value;
        }

        public SphereToy()
        {
            SphereGeom = new Sphere();
        }

        public SphereToy( SphereToy source )
        {
            Set( source );
        }

        public override void SetPhysicalProperties( PhysicalToy source )
        {
            base.SetPhysicalProperties( source );

            SphereToy t = source as SphereToy;

            if ( t != null )
            {
                SphereGeom = t.SphereGeom.MakeCopy();
            }
        }

        public override GeometryBase GetGeometry()
        {
            return SphereGeom;
        }

        /// <summary>
        /// Reads and writes the wrapped sphere directly, so SphereGeom must be set.
        /// </summary>
        public double Radius { get => SphereGeom.Radius; set => SphereGeom.Radius = value; }

        protected override List<DimensionableCharacteristic> GetDimensionsInner()
        {
            Sphere sphere;

            if ((sphere = this.SphereGeom)==null)
            {
                return null;
            }

            List<DimensionableCharacteristic> retVal = new List<DimensionableCharacteristic>();

            // For example, radius 10 gives diameter 20, an offset of 4, a line extension of 2 and
            // a further 12.5 along x.
            double diameter = sphere.Radius * 2.0;
            double offsetToAvoidToy = diameter *.2;
            double lineLength = diameter * .05 * 2.0;

            double posParallelToCenterLine = sphere.Radius * 1.25;
            double posParallel = offsetToAvoidToy;
            // Continuing the example, the label sits at x = 17.5, and both leader lines run from x
            // = 4 to x = 18.5 at y = 10 and y = -10.
            double posParallelLabel = posParallel + posParallelToCenterLine + lineLength / 2;

            DimensionableCharacteristicLeaderLine leaderLine = new DimensionableCharacteristicLeaderLine() { ID = DimensionableCharacteristicID.LeaderLine, ptA = sphere.Frame * new NVector( posParallel, sphere.Radius, 0 ), ptB = sphere.Frame * new NVector( posParallel + posParallelToCenterLine + lineLength, sphere.Radius, 0 ) };
            retVal.Add( leaderLine );

            leaderLine = new DimensionableCharacteristicLeaderLine() { ID = DimensionableCharacteristicID.LeaderLine, ptA = sphere.Frame * new NVector( posParallel, -sphere.Radius, 0 ), ptB = sphere.Frame * new NVector( posParallel + posParallelToCenterLine + lineLength, -sphere.Radius, 0 ) };
            retVal.Add( leaderLine );

            // The diameter spans from -radius to +radius in y at the label's x position.
            DimensionableCharacteristicLength dim = new DimensionableCharacteristicLength() { ID = DimensionableCharacteristicID.Diameter, ptA = sphere.Frame * new NVector( posParallelLabel, -sphere.Radius, 0 ), ptB = sphere.Frame * new NVector( posParallelLabel, sphere.Radius, 0 ) };
            retVal.Add( dim );

            return retVal;
        }
    }
}
