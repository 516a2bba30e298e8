/*
 * Action request that sends the clipping planes to the graphics provider and requires a scene
 * update.
 */
using GARSALIA.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.GraphicsPanes
{
    internal class SetClippingPlanesRequest : ActionRequest
    {
        public IEnumerable<Plane> ClippingPlanes { get; set; }

        public SetClippingPlanesRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            return base.ToString() + $", {ClippingPlanes?.Count() ?? 0} planes";
        }

        public override void ProcessRequest()
        {
            // Materializes the planes into a list before handing them on; a null ClippingPlanes
            // stays null.
            var reducedList = ClippingPlanes?.ToList() ?? null;
            Pane.GraphicsProvider.SetClippingPlanes(reducedList);
        }
    }
}
