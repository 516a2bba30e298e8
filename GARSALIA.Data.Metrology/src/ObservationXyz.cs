using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This class corresponds to data of a single instrument observation in 3D space
    /// </summary>
    [Serializable()]
    public class ObservationXyz : Observation
    {
        private NUnitVector probingDirection;
        private NUnitVector approachDirection;
        private NVector measurement = new NVector();

        /// <summary>
        /// Constructor
        /// </summary>
        public ObservationXyz()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source"></param>
        public ObservationXyz(ObservationXyz source) : base(source)
        {
            // The base constructor has already copied the common fields. This adds the measurement
            // and the directions.
            Set(source);
        }

        /// <summary>
        /// Sets this observation's coordinates from a ojbservation
        /// </summary>
        /// <param name="source"></param>
        public void Set(ObservationXyz source)
        {
            // Throws if the source measurement is null.
            Measurement = new NVector(source.Measurement);
            // Null directions are skipped, so any direction already held by this object is kept,
            // not cleared.
            if (source.ProbingDirection != null)
                ProbingDirection = new NUnitVector(source.ProbingDirection);
            if (source.ApproachDirection != null)
                ApproachDirection = new NUnitVector(source.ApproachDirection);
        }

        /// <summary>
        /// Holds the value of the XYZ position as measured by the instrument
        /// </summary>
        public NVector Measurement
        {
            get => measurement;
            set => measurement = value;
        }
       
        /// <summary>
        /// Holds the value of the probing ray direction from the instrument to the target as measured by the instrument
        /// </summary>
        public NUnitVector ProbingDirection
        {
            get => probingDirection;
            set => probingDirection = value;
        }

        /// <summary>
        /// Holds the value of the direction by which the probe is brough toward the target
        /// </summary>
        public NUnitVector ApproachDirection
        {
            get => approachDirection;
            set => approachDirection = value;
        }

        public override void Scale(double s)
        {
            base.Scale(s);
            // Directions are unit vectors and stay unchanged under scaling. Only the position
            // scales.
            Measurement?.Scale(s);
        }


        public override NVector GetNVector()
        {
            return Measurement;
        }

        public override NUnitVector GetProbingDirection()
        {
            return ProbingDirection;
        }

        public override NUnitVector GetApproachDirection()
        {
            return ApproachDirection;
        }
    }
}
