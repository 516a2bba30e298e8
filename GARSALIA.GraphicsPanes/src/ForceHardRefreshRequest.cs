namespace GARSALIA.GraphicsPanes
{
    /// <summary>
    /// propagates a hard refresh throughout the pane and eventually the graphics provider.
    /// right now we need this request to synchronize the forced refresh with the queue
    /// processing.  if we move to an async model, then this request would no longer be
    /// necessary because we could wait until the previous actions have been processed
    /// (like visibility changes for example) before processing the force refresh.
    /// </summary>
    internal class ForceHardRefreshRequest : ActionRequest
    {
        public bool PushCanvasSize { get; set; }

        public ForceHardRefreshRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override void ProcessRequest()
        {
            // When PushCanvasSize is false, the provider is not called. The request still marks
            // the scene for an update, because RequiresSceneUpdate is true.
            if(PushCanvasSize)
            {
                Pane.GraphicsProvider.ForceHardRefresh();
            }
        }
    }
}
