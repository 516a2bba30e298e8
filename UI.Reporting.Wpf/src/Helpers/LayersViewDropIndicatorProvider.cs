namespace UI.Reporting.Wpf.Helpers
{
    using System.Windows;
    using Telerik.Windows.Controls.DragDrop;

    /// <summary>
    /// The Defines the <see cref="LayersViewDropIndicatorProvider" />
    /// </summary>
    public class LayersViewDropIndicatorProvider : LinearDropVisualProvider
    {
        /// <summary>
        /// Defines the CurrentDropVisual.
        /// </summary>
        public FrameworkElement CurrentDropVisual;

        /// <summary>
        /// The CreateDropVisual.
        /// </summary>
        /// <returns>The <see cref="FrameworkElement"/>.</returns>
        public override FrameworkElement CreateDropVisual()
        {
            // The visual that was created last is kept here so that CanDrop can show or hide it.
            this.CurrentDropVisual = base.CreateDropVisual();
            return this.CurrentDropVisual;
        }
    }
}
