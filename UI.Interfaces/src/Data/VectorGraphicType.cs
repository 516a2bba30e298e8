namespace UI.Interfaces.Data
{
    /// <summary>
    /// The types of graphics that can be drawn for the vector bundles
    /// </summary>
    public enum VectorGraphicType
    {
        /// <summary>
        /// A single line from each end to the other
        /// </summary>
        Line = 1,
        
        /// <summary>
        /// A line from flyaway to touchpoints and a hat on the flyaway end
        /// </summary>
        Spike = 2,
        None = 0
    }
}
