using System;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This class encapsulates target offsets
    /// </summary>
    [Serializable()]
    public class TargetOffsets
    {
        private double offset;
        private double offsetRadial;

        /// <summary>
        /// Constructor
        /// </summary>
        public TargetOffsets()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source"></param>
        public TargetOffsets(TargetOffsets source)
        {
            Set(source);
        }

        /// <summary>
        /// Constructor for the case wher the offset is the same in alll dirtections
        /// </summary>
        /// <param name="offsetForBoth"></param>
        public TargetOffsets(double offsetForBoth)
        {
            // One value fills both the probing and the approach offset.
            Offset = offsetForBoth;
            OffsetRadial = offsetForBoth;
        }

        /// <summary>
        /// Sets the data from a source of this class
        /// </summary>
        /// <param name="source"></param>
        public void Set(TargetOffsets source)
        {
            Offset = source.Offset;
            OffsetRadial = source.OffsetRadial;
        }

        /// <summary>
        /// Gets or setts the offset to be applied in the probing direction, the direction from the center of the instrument line of sight, to the
        /// fitted center of the target.
        /// </summary>
        public double Offset
        {
            get => offset;
            set => offset = value;
        }

        /// <summary>
        /// Gets or sets the offset to be applied in the approach direction, the direction from from an imaginary emitter at the center of the instrument to the
        /// fitted center of the target
        /// </summary>
        public double OffsetRadial
        {
            get => offsetRadial;
            set => offsetRadial = value;
        }

        /// <summary>
        /// Applies a scale to the offsets
        /// </summary>
        /// <param name="s"></param>
        public void Scale(double s)
        {
            // Both offsets are lengths and scale by the same factor.
            Offset *= s;
            OffsetRadial *= s;
        }

        public override string ToString()
        {
            return string.Format("TargetOffset: {0}, Radial {1}", Offset, OffsetRadial);
        }
    }
}
