namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Defines on how a primitive is constructed using the target(s).
    /// </summary>
    public enum ConstructionMode
    {
        /// <summary>
        /// Normal mode: constructs a primitive by calculating the object properties (e.g. for spheres, first target is the center and second target point the surface
        /// creating a least-squares fit of target points for a plane, or just connecting two targets for constructing a plane).
        /// </summary>
        Construct,

        /// <summary>
        /// Makes the planar-type primitives intersect each other, on by default, applicable to lines, planes and cylinders.
        /// </summary>
        Intersect,

        /// <summary>
        /// Makes a point be projected on the planar-type primitives.
        /// </summary>
        Project
    }
}
