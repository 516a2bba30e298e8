using System;
using System.Windows.Controls;
using GARSALIA.Core;

namespace UI.Instruments.Views
{
    /// <summary>
    /// The instrument heads-up display over the main 3-D view. Its own code and view model are
    /// not in the repo: this view holds no content and keeps only what the host calls, the
    /// resize callback and the region left free for labels.
    /// </summary>
    public class InstrumentHudView : UserControl
    {
        /// <summary>Called after every size change, so the host can move labels clear of the HUD.</summary>
        public Action ResizeAction { get; set; }

        public InstrumentHudView()
        {
            SizeChanged += (s, e) => ResizeAction?.Invoke();
        }

        /// <summary>
        /// The region labels may use. An empty HUD covers nothing, so it gives a zero-size
        /// rectangle, which the host reads as no HUD region.
        /// </summary>
        public NRectangle QueryAutoArrangeRegion()
        {
            return new NRectangle();
        }
    }
}
