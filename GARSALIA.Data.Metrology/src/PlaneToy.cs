/*
 * Wraps a BoundedPlane geometry as a physical toy that other code can use as a direction, a plane
 * and a projection target. Bounding points, geometry, origin and normal reversal are all forwarded
 * to the wrapped plane. Copying from another PlaneToy replaces the plane with that toy's MakeCopy
 * result.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PlaneToy : PhysicalToy, IDirection, IPlanar, IProjectionTarget
    {
        public override string DescriptiveName => Strings.Plane;

        BoundedPlane boundedPlaneGeom;

        public BoundedPlane BoundedPlaneGeom
        {
            // When the field is null, the getter returns a new BoundedPlane that is not stored, so
            // changes made through that instance do not stay on this toy.
            get => ( boundedPlaneGeom != null ) ? boundedPlaneGeom : new BoundedPlane();

            set => boundedPlaneGeom = value;
        }

        public PlaneToy()
        {
            BoundedPlaneGeom = new BoundedPlane();
        }

        public PlaneToy( PlaneToy source )
        {
            Set( source );
        }

        public override void SetPhysicalProperties( PhysicalToy source )
        {
            base.SetPhysicalProperties( source );

            PlaneToy t = source as PlaneToy;

            if ( t != null )
            {
                BoundedPlaneGeom = t.BoundedPlaneGeom.MakeCopy();
            }
        }
        
        public List<NVector> GetGraphicalBoundingPointsInWorld()
        {
            return BoundedPlaneGeom.GetBoundingPointsInWorld();
        }

        public override GeometryBase GetGeometry()
        {
            return BoundedPlaneGeom;
        }

        public override NVector GetNVector()
        {
            // The plane's origin serves as the toy's representative point.
            return BoundedPlaneGeom.GetOrigin();
        }

        public override void ReverseNormalDirection()
        {
            BoundedPlaneGeom.ReverseNormalDirection();
        }
    }
}
