namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// 
    /// Filters points based on intersection or union.
    /// 
    /// </summary>
    public enum FilterCriteriaItems
    {
        /// <summary>
        /// 
        /// Filter the points based on criteria item that match all criteria.
        /// Better to think of it as and.
        /// 
        /// </summary>
        Intersect,

        /// <summary>
        /// 
        /// Filter the points based on criteria item that match any criteria.
        /// Better to think of it as or.
        /// 
        /// </summary>
        Union
    }
}
