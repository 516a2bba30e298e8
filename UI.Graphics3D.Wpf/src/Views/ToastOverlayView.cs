/*
 * Code-behind for a shared toast overlay whose only behaviour is marking the clicked element with
 * the Tag "OFF" when the mouse is released over it.
 */
using System.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UI.Graphics3D.Views
{
    [Shared]
    [Export(typeof(ToastOverlayView))]
    public partial class ToastOverlayView : UserControl
    {
        #region [  Constructors  ]
        public ToastOverlayView()
        {
            InitializeComponent();
        }
        #endregion
        #region WPF Event Handling
        /// <summary>
        /// Casts the sender instead of naming an element, so it works for any element this handler
        /// is attached to.
        /// </summary>
        private void Body_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)sender).Tag = "OFF";
        }
        #endregion
    }
}
