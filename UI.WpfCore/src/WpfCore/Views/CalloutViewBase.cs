/*
 * Shared behaviour for callout views placed on an overlay panel. The view's Margin is bound to the
 * callout toy view model's relative left and top and to the parent's actual size, so the stored
 * position is a fraction of the panel. Left clicks update the selection by modifier key and,
 * unless callouts are auto-arranged, capture the mouse so that moves drag the callout. Each drag
 * step and size change writes a clamped fraction back and asks the graphics pane to redraw the
 * callout. DataContext must stay a CalloutCubbyViewModel, since the accessors cast it directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Graphics3D.ViewModels;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.WpfCore.Converters;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The base of all callout views, providing positioning, interaction and bindings to callout data objects
    /// </summary>
    public class CalloutViewBase : UserControl
    {
        protected CalloutOverlayViewModel CalloutOverlayViewModel;
        /// <summary>
        /// Pointer offset inside the callout at press time; subtracting it during a drag keeps the
        /// grabbed point under the pointer instead of snapping the callout's corner to it.
        /// </summary>
        private Point _posInCallout;

        /// <summary>
        /// Derived views return their root grid; its actual size sets the clamping range and the
        /// size reported to the view model.
        /// </summary>
        public virtual Grid CalloutGrid { get; }
        public CalloutViewBase(CalloutCubbyViewModel vm, CalloutOverlayViewModel calloutOverlayVm)
        {
            DataContext = vm;
            CalloutOverlayViewModel = calloutOverlayVm;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Rebuilt each time the visual parent changes, so the width and height sources follow
            // the current Parent; SetBinding replaces any earlier Margin binding.
            var mb = new MultiBinding
            {
                Converter = new CalloutRelativePositionConverter()
            };
            mb.Bindings.Add(new Binding { Source = CalloutToyViewModel,Path=new PropertyPath(nameof(CalloutToyViewModel.ViewRelativeLeft)) ,NotifyOnSourceUpdated =true});
            mb.Bindings.Add(new Binding { Source = CalloutToyViewModel,Path = new PropertyPath(nameof(CalloutToyViewModel.ViewRelativeTop)) ,NotifyOnSourceUpdated = true});
            mb.Bindings.Add(new Binding("ActualWidth") { Source = Parent });
            mb.Bindings.Add(new Binding("ActualHeight") { Source = Parent });
            mb.NotifyOnSourceUpdated = true;
            BindingOperations.SetBinding(this, MarginProperty, mb);

        }
        public CalloutToyViewModelBase CalloutToyViewModel => ((CalloutCubbyViewModel)DataContext).CalloutToyViewModel;
        public CalloutCubbyViewModel CalloutCubbyViewModel => ((CalloutCubbyViewModel)DataContext);

        private async void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sm = CalloutCubbyViewModel.Facade.SelectionManager;
            // Modifiers are compared exactly: Alt alone removes, Control alone toggles, no
            // modifier replaces the selection, and any other combination leaves the selection
            // unchanged.
            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                await sm.RemoveFromSelection(CalloutCubbyViewModel, SelectionSource.GraphicsPane);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (CalloutCubbyViewModel.IsSelected)
                {
                    await sm.RemoveFromSelection(CalloutCubbyViewModel, SelectionSource.GraphicsPane);
                }
                else
                {
                    await sm.AddToSelection(CalloutCubbyViewModel, SelectionSource.GraphicsPane);
                }

            }
            else if (Keyboard.Modifiers == ModifierKeys.None)
            {
                await sm.SetSelection(CalloutCubbyViewModel, SelectionSource.GraphicsPane);
            }
            // With auto-arrange on, the click still selects the callout but no drag starts.
            if (CalloutOverlayViewModel.GraphicsPaneViewModel.AutoArrangeCallouts) return;
            _posInCallout = e.GetPosition(this);
            CaptureMouse();
        }
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            FocusManager.SetFocusedElement(Application.Current.MainWindow, Application.Current.MainWindow);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
            {
                // Example: a pointer at (500, 300) in the parent after grabbing at (20, 10) gives
                // left 480 and top 290.
                var p = e.GetPosition(((FrameworkElement)Parent));
                var top = p.Y - _posInCallout.Y;
                var left = p.X - _posInCallout.X;

                SetClampedPosition(left, top);

                CalloutOverlayViewModel.GraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(CalloutToyViewModel.Yield(), updateLevel: GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
            }
        }

        public void SetClampedPosition()
        {
            SetClampedPosition(Margin.Left,Margin.Top);
        }
        public void SetClampedPosition(double left, double top)
        {
            var parent = ((FrameworkElement)Parent);
            if(parent == null) return;
            // Example: with parent width 800 and grid width 200, a left of 700 clamps to 600 and
            // stores 600 / 800 = 0.75; a negative left stores 0.
            CalloutToyViewModel.ViewRelativeLeft = left.Clamp(0, parent.ActualWidth - CalloutGrid.ActualWidth) / parent.ActualWidth;
            CalloutToyViewModel.ViewRelativeTop = top.Clamp(0, parent.ActualHeight - CalloutGrid.ActualHeight) / parent.ActualHeight;
        }

        protected void Toggle_OnClicked(object sender, RoutedEventArgs e)
        {
            CalloutOverlayViewModel.GraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(CalloutToyViewModel.Yield(), updateLevel: GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
        }

        protected void CalloutBody_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalloutToyViewModel.ViewWidth = CalloutGrid.ActualWidth;
            CalloutToyViewModel.ViewHeight = CalloutGrid.ActualHeight;
            // Before the view has loaded, only the size is recorded; the position is reclamped
            // once it has loaded.
            if (IsLoaded)
            {
                SetClampedPosition();
            }
            CalloutOverlayViewModel.GraphicsPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(CalloutToyViewModel.Yield(), updateLevel: GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
        }
    }
}
