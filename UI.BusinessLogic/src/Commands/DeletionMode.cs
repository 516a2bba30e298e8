namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Hint on how specifically to handle the delete command - how should it delete a tool?  
    /// All instances of it or just the one you want to get rid of?
    /// </summary>
    public enum DeletionMode
    {
        /// <summary>
        /// We will figure out.
        /// </summary>
        Default,

        /// <summary>
        /// The delete instance
        /// </summary>
        DeleteInstance,

        /// <summary>
        /// The delete all
        /// </summary>
        DeleteAll
    }
}
