using System;

using UI.Interfaces.UI;

using GARSALIA.Core;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;

using UI.Data.Data;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// This interface has various methods for preparing the host graphics pane for drawing prior
    /// to each draw operation.
    /// </summary>
    public interface IGraphicsPaneViewModel : IDisposable
    {
        /// <summary>
        /// Gets or sets the graphics drawing mode.
        /// </summary>
        DisplayMode DisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the graphics drawing projection for the camera.
        /// </summary>
        Projection ProjectionMode { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the labels should auto reflow each frame.
        /// </summary>
        bool AutoArrangeCallouts { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the surface normal should be drawn.
        /// </summary>
        bool DrawNormals { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the point labels should be drawn.
        /// </summary>
        bool DrawPointLabels { get; set; }

        /// <summary>
        /// Gets the host graphics pane.
        /// </summary>
        IGraphicsPane GraphicsPane { get; }

        /// <summary>
        /// Gets or sets the settings model for drawing.
        /// </summary>
        IGraphicSettings GraphicSettings { get; set; }

        /// <summary>
        /// Gets the IColorBarOverlay implementation bound to the graphics pane.
        /// </summary>
        IColorBarOverlay ColorBarOverlay { get; }

        /// <summary>
        /// Gets the event manager for this object's triggering of events related to
        /// GraphicPane callbacks.
        /// </summary>
        EventManagerWithParameter<GraphicsPaneEvent> EventManager { get; }

        /// <summary>
        /// Gets the role currently held by the host graphic pane.
        /// </summary>
        GraphicViewRole GraphicViewRole { get; }

        /// <summary>
        /// Add a new action to be invoked AFTER the graphic view is created
        /// </summary>
        /// <param name="onCreated"></param>
        void AddOnPaneCreatedAction(Action onCreated);

        /// <summary>
        /// Causes the view management to raise the ResetLayout notification on any child label
        /// controls.
        /// </summary>
        void ResetLayoutWrapper();

        /// <summary>
        /// for probes.  this is the region they are able to move through when currently constrained
        /// </summary>
        NRectangle LabelLayoutRegion { get; }

        /// <summary>
        /// Sets the region used for the label layout
        /// </summary>
        /// <param name="newRegion"></param>
        void SetLabelLayoutRegion(NRectangle newRegion);

        /// <summary>
        /// indicator of how wide the view is
        /// </summary>
        double Width { get; }

        /// <summary>
        /// indicator of how tall the view is
        /// </summary>
        double Height { get; }
    }
}
