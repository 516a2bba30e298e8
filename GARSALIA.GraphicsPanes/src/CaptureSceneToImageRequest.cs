/*
 * Query request that renders the pane's graphics to an image at ScaleFactor, which defaults to 1,
 * and keeps it in Result; it needs no scene update.
 */
using System.Drawing;

namespace GARSALIA.GraphicsPanes
{
    internal class CaptureSceneToImageRequest : FuncRequest
    {
        public Image Result { get; private set; }
        public double ScaleFactor { get; set; } = 1;

        public CaptureSceneToImageRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override string ToString()
        {
            return base.ToString() + $", ScaleFactor={ScaleFactor}";
        }

        public override void ProcessRequest()
        {
            // Result is null when the provider returns something that is not a
            // System.Drawing.Image.
            Result = Pane.GraphicsProvider.CaptureGraphicsToImage(ScaleFactor) as Image;
        }
    }
}
