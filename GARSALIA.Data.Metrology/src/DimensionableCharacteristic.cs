using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// If a toy is dimensionable, then it has a set of these dimensionable characteristics.  
    /// Dimensionable characteristics are created by the viewer, which introduces a dependency on the toy.  This is why
    /// the GetDimensions method returns a list of these dimensionable characteristics so that
    /// the dependency of lib on drawing ui is managed.
    /// </summary>
    public class DimensionableCharacteristic
    {
        /// <summary>
        /// Tells a consumer which kind of measurement this entry is; subclasses carry the geometry,
        /// and the ID is what separates two entries of the same subclass.
        /// </summary>
        public DimensionableCharacteristicID ID;
    }

    /// <summary>
    /// Linear dimensionable characteristic.  Used to dimension a straight line segment consisting of two points to be dimensioned.
    /// The length measurement is given by the distance between those two points.
    /// For example, you may ask for the dimension of a line defined as starting at 0,0 and ending at 1,1.
    /// </summary>
    public class DimensionableCharacteristicLength : DimensionableCharacteristic
    {
        /// <summary>
        /// Both points are in world coordinates; the measured length is the distance between them,
        /// so their order does not change the value.
        /// </summary>
        public GARSALIA.Core.NVector ptA;
        public GARSALIA.Core.NVector ptB;
    }

    /// <summary>
    /// Angular dimensionable characteristic.  Used to dimension an arc consisting of a starting and an ending angle and
    /// a radius.  The radius may, or may not, be zero.  This dimensionable characteristic type may also be used to
    /// dimension conics that have a radius.
    /// </summary>
    public class DimensionableCharacteristicAngle : DimensionableCharacteristic
    {
        /// <summary>
        /// Frame places the arc; the angles are taken within it, so changing Frame moves the arc
        /// without changing the stored numbers.
        /// </summary>
        public GARSALIA.Core.NTransform Frame;
        public double Radius;
        public double StartAngle;
        public double EndAngle;
    }

    /// <summary>
    /// A leader line is just a line segment with no associated real metrology information.  It is sometimes used when the other
    /// dimensionable characteristics will not adequately dimension something.
    /// </summary>
    public class DimensionableCharacteristicLeaderLine : DimensionableCharacteristic
    {
        /// <summary>
        /// Drawn only; no length or angle is reported for a leader line.
        /// </summary>
        public GARSALIA.Core.NVector ptA;
        public GARSALIA.Core.NVector ptB;
    }
}
