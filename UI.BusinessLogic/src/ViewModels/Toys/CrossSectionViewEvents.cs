/*
 * Names two cross-section view events: disposal and reversing the view.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    public enum CrossSectionViewEvents
    {
        OnDispose,
        ReverseView
    }
}
