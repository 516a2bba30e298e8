/*
 * Request that clears every graphic from the pane's provider and logs how many milliseconds that
 * took. It then drops the pane's tracked entity records.
 */
using GARSALIA.Logging;
using System;

namespace GARSALIA.GraphicsPanes
{
    internal class RemoveAllGraphicsRequest : FuncRequest
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(RemoveAllGraphicsRequest));

        public RemoveAllGraphicsRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override void ProcessRequest()
        {
            var start = DateTime.Now;
            Pane.GraphicsProvider.RemoveAll();
            logger.Debug($"Took {(DateTime.Now - start).TotalMilliseconds}ms to remove all graphics from pane.");
            // Records are cleared only after RemoveAll returns, so they stay if it throws.
            Pane.ClearTrackedGraphicsEntities();
        }
    }
}
