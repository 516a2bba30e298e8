/*
 * Forwards world-to-UI-layout and world-to-window point conversions to a graphics provider on
 * behalf of a pane, but returns null whenever the pane reports its request-queue shield as active.
 */
using GARSALIA.Core;
using GARSALIA.Graphics;
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    class GraphicsPaneDirectRequestsHandler : IGraphicsDirectRequests
    {
        GraphicsPane _owningPane;
        IGraphicsProvider GraphicsProvider;

        public GraphicsPaneDirectRequestsHandler(GraphicsPane owningPane, IGraphicsProvider gfxPro)
        {
            _owningPane = owningPane;
            GraphicsProvider = gfxPro;
        }

        public IEnumerable<NPoint> ConvertWorldToUILayout(IEnumerable<NVector> worldPts, double layoutWidth = 0, double layoutHeight = 0)
        {
            // The shield is checked before the provider is touched, so callers get null here even
            // when a provider exists.
            if (_owningPane.IsRequestQueueShieldActive)
            {
                return null;
            }

            // A null provider also yields null, and zero layout sizes pass through unchanged.
            return GraphicsProvider?.ConvertWorldToUILayout(worldPts, layoutWidth, layoutHeight);
        }

        public IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<NVector> worldPts)
        {
            if (_owningPane.IsRequestQueueShieldActive)
            {
                return null;
            }

            return GraphicsProvider?.ConvertWorldToWindow(worldPts);
        }
    }
}
