/*
 * Query request that asks the graphics provider for a camera state that fits the given objects and
 * spheres. The view runs along ViewDirection with UpDirection as up, and the optional window-unit
 * padding is applied. The objects' graphics are resolved through the base lookup with the
 * Autoscale reason, and the provider's answer is kept in Result. Unlike AutoScaleRequest, it needs
 * no scene update.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.GraphicsPanes
{
    internal class GetAutoscaledCameraRequest : FuncRequest
    {
        public NUnitVector ViewDirection { get; set; }
        public NUnitVector UpDirection { get; set; }
        public IEnumerable<object> ObsToFit { get; set; }
        public IEnumerable<Sphere> SpheresToFit { get; set; }
        public double? DesiredPaddingInWindowUnits { get; set; }
        public CameraState Result { get; private set; }

        public GetAutoscaledCameraRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override string ToString()
        {
            // Casts the unit vectors to NVector to read x, y and z for the log text; for example,
            // a view along minus Z prints ViewDirection=0,0,-1.
            var view = (NVector)ViewDirection;
            var up = (NVector)UpDirection;
            return base.ToString() + $", ViewDirection={view.x},{view.y},{view.z}, UpDirection={up.x},{up.y},{up.z}, {ObsToFit?.Count() ?? 0} obs, {SpheresToFit?.Count() ?? 0} spheres, DesiredPaddingInWindowUnits={DesiredPaddingInWindowUnits?.ToString() ?? "null"}";
        }

        public override void ProcessRequest()
        {
            var graphics = GetGraphicsForObjects(
                ObsToFit, GetGraphicsForObjectsReason.Autoscale);

            // A null DesiredPaddingInWindowUnits is passed on unchanged.
            Result = Pane.GraphicsProvider.GetAutoscaledCamera(ViewDirection, UpDirection, graphics, SpheresToFit, DesiredPaddingInWindowUnits);
        }
    }
}
