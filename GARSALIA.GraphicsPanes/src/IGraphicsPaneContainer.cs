/*
 * Declares the callbacks a pane raises into its host for file drops, mouse-over, click and
 * geometry selection, poly-select points, drags, callout visibility and camera changes. It also
 * declares two queries the pane can make back: display scale and key state.
 */
using GARSALIA.Core;
using GARSALIA.Graphics;
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    /// <summary>
    /// Implemented by the host of a graphics pane to receive its notifications
    /// </summary>
    public interface IGraphicsPaneContainer
    {
        double DisplayScaleFactor { get; }

        void OnGraphicsPaneFilesDropped(IEnumerable<string> files);
        void OnGraphicsPaneObjectMouseOver(SelectedObInfo selObInfo, MouseOverEventType mouseOverEventType, Ray selRay);
        void OnGraphicsPaneObjectMouseSelect(SelectedObInfo selObInfo, GraphicalSelectionMethod selMethod, Ray selRay);
        /// <summary>
        /// Geometry selection reports a list of hits, unlike the single-object mouse callbacks.
        /// </summary>
        void OnGraphicsPaneObjectsGeomSelect(List<SelectedObInfo> selObInfoList, GraphicalSelectionMethod selMethod, Ray selRay);
        void OnGraphicsPanePolySelectPointAdded(WindowPos ptLoc);
        /// <summary>
        /// Start and end positions of a drag are given in world coordinates.
        /// </summary>
        void OnGraphicsPaneObjectDrag(object ob, int obIdx, NVector startPosWorld, NVector endPosWorld, Ray selRay);
        void OnGraphicsCalloutLeaderLineVisibilityToggle(object calloutUserDataObj, bool visible);
        void OnGraphicsCameraChanged();
        bool IsKeyPressed(object key, bool exclusive);
    }
}
