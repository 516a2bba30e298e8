namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// 
    /// Tells which direction the element should be moved.
    /// 
    /// </summary>
    public enum MoveDirection
    {
        /// <summary>
        /// 
        /// Move is forward to top of list
        /// 
        /// </summary>
        Forward,

        /// <summary>
        /// 
        /// Move is backward to bottom of list
        /// 
        /// </summary>
        Backward
    }
}
