using System.Windows;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using GARSALIA.Core;
using UI.WpfCore.Base;

namespace UI.WpfCore.Base
{
    /// <summary>
    /// Docking pane that fires a Docked or Floating event only when it switches between the two,
    /// and disposes its event manager when hidden.
    /// </summary>
    public class GarsaliaPane : RadPane
    {
        public EventManager<GarsaliaDocking.DockingState> DockingEventManager = new EventManager<GarsaliaDocking.DockingState>(GarsaliaDocking.DockingState.Disposed);

        private bool _docked;

        protected override void OnStateChange(RadRoutedEventArgs routedEventArgs)
        {
            base.OnStateChange(routedEventArgs);

            // A hidden pane fires no further state events after this.
            if (IsHidden)
            {
                DockingEventManager.Dispose();
                return;
            }

            // _docked starts false, so the first state that is not floating fires Docked once.
            if (_docked == false && IsFloating == false)
            {
                DockingEventManager.Fire(GarsaliaDocking.DockingState.Docked);
                _docked = true;
            }

            if (IsFloating)
            {
                // Storing the parent tool window makes GarsaliaDocking re-check the header
                // visibility of both the old and the new window.
                GarsaliaDocking.SetToolWindow(this, this.GetParentToolWindow());

                if (_docked == true)
                {
                    DockingEventManager.Fire(GarsaliaDocking.DockingState.Floating);
                }

                _docked = false;
            }
        }

        /// <summary>
        /// This is an attempt to fix multiple panes highlighted but only one active
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Preview events tunnel, so the pane becomes active before any child control handles
            // the press.
            IsActive = true;
            base.OnPreviewMouseDown(e);
        }
    }
}
