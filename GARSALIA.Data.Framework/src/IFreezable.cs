namespace GARSALIA.Data.Framework
{
    /// <summary>
    /// Indicates whether a relationship or group is actively computed.
    /// In the case of relationships and group, the full contents will be
    /// dirt managed and reflected in the view. When this is false, the 
    /// structure will not be computed and the contents will not be visible
    /// in the view. Although, its names will be queriable from external
    /// objects.
    /// </summary>
    public interface IFreezable : IComputable, IDirtManagement
    {
        /// <summary>
        /// When false, the structure is not computed and its contents are hidden from the view,
        /// though its names stay queryable.
        /// </summary>
        bool ActivelyComputed { get; set; }
    }
}
