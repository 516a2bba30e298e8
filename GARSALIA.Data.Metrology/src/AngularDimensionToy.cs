using System;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Angular dimension object
    /// </summary>
    [Serializable()]
    public class AngularDimensionToy : ArcToy
    {
        /// <summary>
        /// DescriptiveName is descriptive text about a Toy.
        /// </summary>
        public override string DescriptiveName => Strings.Angular_Dimension;

        /// <summary>
        /// default constructor
        /// </summary>
        public AngularDimensionToy()
        {
            ShowDimensions = true;
        }

        /// <summary>
        ///  calculate the spanning vectors in a frame of reference
        /// </summary>
        public NProjectedAngles GetProjectedAngles(NTransform frameOfRef, bool angleRepresentation360 = false)
        {
            // The span vectors are taken in the arc's own stored frame before being moved into the
            // requested frame.
            ArcGeom.GetSpanVectors(out NUnitVector Vector0, out NUnitVector Vector1);

            // Inverting the frame maps vectors from world into frameOfRef coordinates.
            NTransform extractionToMeasurement = !frameOfRef;

            // Casting to a free vector means only rotation and scaling act on the direction, with
            // no translation; re-normalizing removes any length change from scaling.
            NUnitVector vector0 = (extractionToMeasurement * (NFreeVector)Vector0).ToUnitVector();
            NUnitVector vector1 = (extractionToMeasurement * (NFreeVector)Vector1).ToUnitVector();

            NProjectedAngles projectedAngles = new NProjectedAngles(vector0,  vector1);
            // When angleRepresentation360 is false, the angles are unwrapped to the other
            // representation rather than to the 0 to 360 range.
            projectedAngles.UnwrapAngles(angleRepresentation360);

            return projectedAngles;
        }
    }
}
