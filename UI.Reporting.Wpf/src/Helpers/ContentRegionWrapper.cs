/*
 * Wraps a drawing item view model in a DrawingItemWrapper whose adorner allows resizing but not
 * rotation.
 */
using UI.BusinessLogic.ViewModels.Toys.Drawings;

namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>
    /// Wrapper for contentregion
    /// </summary>
    public class ContentRegionWrapper : DrawingItemWrapper
    {
        public ContentRegionWrapper(DrawingItemBaseToyViewModel toyVm)
            : base(toyVm, AdornerType.ResizeOnly)
        {
        }
    }
}
