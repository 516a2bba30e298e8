namespace UI.Interfaces.Data
{
    /// <summary>
    /// Liststyle of method of scaling to use;
    /// </summary>
    public enum ScaleMethod
    {
        /// <summary>
        /// Enter the value yourself.
        /// </summary>
        Manual,

        /// <summary>
        /// Extract scale factor from CTE file.
        /// </summary>
        From_CTE,

        /// <summary>
        /// From a scale bar on a point cloud
        /// </summary>
        From_Scale_Bar
    }
}
