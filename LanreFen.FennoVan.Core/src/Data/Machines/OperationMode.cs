namespace LanreFen.FennoVan.Core.Data.Machines
{
    /// <summary>
    /// Operating Modes for the Tools
    /// </summary>
    public enum OperationMode
    {
        /// <summary>
        /// Teach1 is the default zero value; Automatic is the only mode that is not a teach mode.
        /// </summary>
        Teach1,
        Teach2,
        Automatic,
        Unknown
    }
}
