namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// Operations on the faces of a CAD model
    /// </summary>
    public enum CadFaceOperation
    {
        /// <summary>
        /// Reverse the faces
        /// </summary>
        Reverse,

        /// <summary>
        /// Remove the faces
        /// </summary>
        Remove,

        /// <summary>
        /// Create a new CAD model
        /// </summary>
        CopyToNewCad
    }
}
