namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// An enumeration that defines type of the tooltip for display properties.
    /// </summary>
    public enum DisplayPropertyTooltip
    {
        /// <summary>
        /// Tool tip will be non-existent
        /// </summary>
        None,

        /// <summary>
        /// Tool tip will be thickness
        /// </summary>
        Thickness
    }
}
