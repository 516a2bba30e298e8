/*
 * Queued request that rescales the pane's view to fit the given objects and spheres.
 * ProcessRequest resolves the objects' graphics through the base lookup with the Autoscale reason.
 * It then hands them, the spheres and the optional padding to the pane's graphics provider.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Logging;
using GARSALIA.Geometry;

namespace GARSALIA.GraphicsPanes
{
    internal class AutoScaleRequest : ActionRequest
    {
        public IEnumerable<object> Obs { get; set; }
        public IEnumerable<Sphere> Spheres { get; set; }
        public double? DesiredPaddingInWindowUnits { get; set; }

        public override string ToString()
        {
            return base.ToString() + $", {Obs?.Count() ?? 0} obs, {Spheres?.Count() ?? 0} spheres, DesiredPaddingInWindowUnits={DesiredPaddingInWindowUnits?.ToString() ?? "null"}";
        }

        public AutoScaleRequest(GraphicsPane p) : base(p)
        {
            // Flagged as needing a scene update, unlike ComputeExtentRequest and
            // GetAutoscaledCameraRequest, which take the same inputs.
            RequiresSceneUpdate = true;
        }
        
        public override void ProcessRequest()
        {
            var system = Pane.GraphicsProvider;
            var graphics = GetGraphicsForObjects(
                Obs, GetGraphicsForObjectsReason.Autoscale);

            system.Autoscale(graphics, Spheres, DesiredPaddingInWindowUnits);
        }
    }
}
