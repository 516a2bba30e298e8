/*
 * Wraps a Torus geometry as a physical toy that exposes its radius. Copying from another TorusToy
 * replaces the geometry with that toy's MakeCopy result.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class TorusToy : PhysicalToy, IRadius, IDirection, IPointReducible, IProjectionTarget
    {
        public override string DescriptiveName => Strings.Torus;

        Torus torusGeom;

        public Torus TorusGeom
        {
            get => torusGeom;

            set => torusGeom = value;
        }

        public TorusToy()
        {
            TorusGeom = new Torus();
        }

        public TorusToy( TorusToy source )
        {
            Set( source );
        }

        public override void SetPhysicalProperties( PhysicalToy source )
        {
            base.SetPhysicalProperties( source );

            TorusToy t = source as TorusToy;

            if ( t != null )
            {
                TorusGeom = t.TorusGeom.MakeCopy();
            }
        }

        /// <summary>
        /// Reads and writes the torus directly, so TorusGeom must be set.
        /// </summary>
        public double Radius { get => TorusGeom.Radius; set => TorusGeom.Radius = value; }

        public override GeometryBase GetGeometry()
        {
            return TorusGeom;
        }
    }
}
