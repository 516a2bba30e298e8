namespace UI.Reporting.Wpf.Helpers
{
    using System.Windows;
    using BusinessLogic.ViewModels.Toys.Drawings;

    /// <summary>
    /// Wraps <see cref="DrawingTableToyViewModel"/> in <see cref="DrawingItemWrapper"/>
    /// </summary>
    public class DrawingTableItemWrapper : DrawingItemWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingTableItemWrapper"/> class.
        /// </summary>
        /// <param name="toyVm">The <see cref="DrawingTableToyViewModel"/></param>
        /// <param name="adornerType">Optional setting to turn off adorners.</param>
        /// <param name="scale">Generates scale transforms for width and height if true.</param>
        /// <param name="registerForDataRefresh">Whether or not to receive data refresh updates when the drawing item is loaded.</param>
        public DrawingTableItemWrapper(DrawingTableToyViewModel toyVm, AdornerType adornerType = AdornerType.ResizeAndRotate, bool scale = false, bool registerForDataRefresh = true)
            : base(toyVm, adornerType, scale)
        {
            // Read-only views pass false, so their tables never register for data refresh.
            if (registerForDataRefresh)
            {
                // Registration follows the visual tree, so each Loaded is matched by an Unloaded
                // and a table that is not shown receives no refreshes.
                this.Loaded += (sender, args) => toyVm.RegisterForDataRefresh();
                this.Unloaded += (sender, args) => toyVm.UnregisterForDataRefresh();
            }
        }
    }
}
