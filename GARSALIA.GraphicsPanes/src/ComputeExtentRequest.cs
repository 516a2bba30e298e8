/*
 * Query request that computes the window rectangle covered by the given objects' graphics and
 * spheres at CheckAtCameraState, and stores the nullable answer in Result.
 */
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    internal class ComputeExtentRequest : FuncRequest
    {
        public IEnumerable<object> Obs { get; set; }
        public IEnumerable<Sphere> Spheres { get; set; }
        public CameraState CheckAtCameraState { get; set; }
        public WindowRect? Result { get; set; }

        public ComputeExtentRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override void ProcessRequest()
        {
            // Looks graphics up with the Autoscale reason, the same one AutoScaleRequest and
            // GetAutoscaledCameraRequest pass.
            var graphics = GetGraphicsForObjects(
                Obs, GetGraphicsForObjectsReason.Autoscale);
            Result = Pane.GraphicsProvider.ComputeExtent(graphics, Spheres, CheckAtCameraState);
        }
    }
}
