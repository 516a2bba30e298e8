using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// A set of callout templates allowing the Application to select a particular marker based on user input<br />
    /// 
    /// Defined as a resource dictionary, and specific value objects selected by Key, based on the bound callout type
    /// </summary>
    public partial class CalloutTemplates : ResourceDictionary
    {
        public CalloutTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When a template element becomes visible, the enclosing drawing item is resized to the
        /// element's parent's unconstrained desired size. An element with no drawing ancestor is
        /// ignored.
        /// </summary>
        private void UIElement_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var parent = CheckForDrawingParent(sender);
            if(parent == null) return;
            var elementParent = (sender as FrameworkElement).Parent;
            
            (elementParent as UIElement).Measure(new Size(double.PositiveInfinity,double.PositiveInfinity));
            var desiredSize = (elementParent as UIElement).DesiredSize;

            (parent as ContentControl).Width = desiredSize.Width;
            (parent as ContentControl).Height = desiredSize.Height;

        }
        private IDrawingItemView CheckForDrawingParent(object dependencyObject)
        {
            if (dependencyObject == null) return null;
            // The walk prefers the logical parent and falls back to the visual parent. It ends
            // with null once no FrameworkElement parent remains.
            var element = (dependencyObject as FrameworkElement).Parent as FrameworkElement ?? VisualTreeHelper.GetParent(dependencyObject as FrameworkElement) as FrameworkElement;
            var element2 = element as IDrawingItemView;
            return element2 ?? CheckForDrawingParent(element);
        }

        private void MainBody_OnIsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            return;
        }
    }
}
