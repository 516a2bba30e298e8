/*
 * Callout states; LabelOnly is 9999, set apart from the values 0 to 2.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    public enum CalloutExpansionState
    {
        Collapsed,
        Normal,
        Extended,
        LabelOnly = 9999,
    }
}
