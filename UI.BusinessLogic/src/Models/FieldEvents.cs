namespace UI.BusinessLogic.Models
{
    /// <summary>
    /// The field change events
    /// </summary>
    public enum FieldEvents
    {
        /// <summary>
        /// The field value changed
        /// </summary>
        FieldUpdated,

        /// <summary>
        /// Unused
        /// </summary>
        Unused,
    }
}
