namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Defines the action to be used for elements stored in a list.
    /// </summary>
    public enum MultiItemAction
    {
        /// <summary>
        /// A single action is applied to every selected list element.
        /// </summary>
        Delete, Unassign, Merge,
        GroupCell, GroupFeature, GroupTargets, GroupWhile, GroupFor, GroupIf, GroupSub,
        ReverseFeature, Recalculate
    }
}
