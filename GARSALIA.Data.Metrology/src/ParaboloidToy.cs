/*
 * Wraps a Paraboloid geometry as a physical toy, so the base class can answer ray, direction and
 * projection queries from it. Copying from another ParaboloidToy copies the paraboloid, and Length
 * reads and writes the paraboloid's own Length.
 */
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ParaboloidToy : PhysicalToy, IDirection, IRay, ILength, IProjectionTarget
    {
        private Paraboloid paraboloidGeom;



        public override string DescriptiveName => Strings.Paraboloid;

        public Paraboloid ParaboloidGeom { get { return paraboloidGeom; } set { paraboloidGeom = value; } }

        public ParaboloidToy()
        {
            ParaboloidGeom = new Paraboloid();
        }

        public ParaboloidToy(ParaboloidToy source)
        {
            Set(source);
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
            ParaboloidToy entSource = source as ParaboloidToy;
            if (entSource != null)
            {
                // Takes the source's paraboloid through MakeCopy rather than assigning its
                // reference.
                this.ParaboloidGeom = entSource.ParaboloidGeom.MakeCopy();
            }
        }

        public double Length
        {
            get { return ParaboloidGeom.Length; }
            set { ParaboloidGeom.Length = value;}
        }

        public override GeometryBase GetGeometry()
        {
            return ParaboloidGeom;
        }
    }
}
