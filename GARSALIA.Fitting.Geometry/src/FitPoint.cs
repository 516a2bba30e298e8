/*
 * Represents one measured point with a name, offsets, optional probing, approach and instrument
 * directions, a link to the entity it came from, and per-point working values such as errors and
 * probe compensation data. GetNVector hands out the coordinate itself to INVector consumers.
 */
using System.Xml.Serialization;

using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Fitting.Geometry
{
    public class FitPoint : INVector
    {
        public NVector pt = new NVector();
        public string name;

        public double offset = 0.0;
        public double offsetRadial = 0.0;
        public NUnitVector probingDir = null;
        public NUnitVector approachDir = null;
        public NUnitVector instrumentDir = null;

        public object sourceEntity = null;

        //Work variables
        public double error = 0;
        public double errorRadial = 0;
        public double errorPlanar = 0;

        public ProbeOffsetCompensationInput probeCompInput = null;
        public ProbeOffsetCompensationResult probeCompResult = null;

        public FitPoint()
        {

        }
        public FitPoint(NVector pt)
        {
            this.pt = pt;
        }
        public FitPoint(string name, NVector pt)
        {
            this.name = name;
            this.pt = pt;
        }

        /// <summary>
        /// The field initializer has already given pt a new NVector when Set runs, so SetCartesian
        /// writes into a vector owned by this instance.
        /// </summary>
        public FitPoint(FitPoint source)
        {
            Set(source);
        }

        public FitPoint MakeCopy()
        {
            return new FitPoint(this);
        }

        /// <summary>
        /// Copies inputs only. Coordinates go into the existing pt through SetCartesian. Each
        /// direction is duplicated through MakeCopy, and a null direction stays null. sourceEntity
        /// is shared by reference. The error fields and both probe compensation objects keep their
        /// current values.
        /// </summary>
        public void Set(FitPoint source)
        {
            this.name = source.name;
            this.pt.SetCartesian(source.pt);
            this.offset = source.offset;
            this.offsetRadial = source.offsetRadial;
            this.probingDir = source.probingDir?.MakeCopy();
            this.approachDir = source.approachDir?.MakeCopy();
            this.instrumentDir = source.instrumentDir?.MakeCopy();
            this.sourceEntity = source.sourceEntity;
        }

        public NVector GetNVector()
        {
            return this.pt;
        }
    }
}
