namespace GARSALIA.GraphicsPanes
{
    /// <summary>
    /// propagates a color theme update throughout the pane and eventually the graphics provider.
    /// right now we need this request so that we can guarantee that a graphics command for
    /// a specific object will still be sent with the default colors until the preference color
    /// change has been accepted by all objects.
    /// </summary>
    internal class UpdateForColorThemeRequest : ActionRequest
    {
        /// <summary>
        /// Applies the color theme when the queue reaches this request, after the commands queued
        /// before it have gone out with the earlier colors.
        /// </summary>
        public UpdateForColorThemeRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.UpdateForColorTheme();
        }
    }
}
