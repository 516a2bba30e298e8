/*
 * Action request that rebuilds one object's graphics. It builds a remove request and an update
 * request for the object and processes them directly inside its own processing, rather than
 * queuing them. A null object is logged as an error and skipped.
 */
using GARSALIA.Logging;

namespace GARSALIA.GraphicsPanes
{
    internal class RemoveAndUpdateGraphicsForObject : ActionRequest
    {
        private ILogIt logger = LogItFactory.Instance.GetLogger(nameof(RemoveAndUpdateGraphicsForObject));
        public object Ob { get; set; }
        public int UpdateLevel { get; set; }

        public RemoveAndUpdateGraphicsForObject(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            return base.ToString() + $", {Ob?.GetType().Name ?? "null"}, UpdateLevel={UpdateLevel}";
        }
        
        public override bool DoesRequestPassObjectFilter()
        {
            return Pane.DoesObjectPassFilter(Ob);
        }

        public override void ProcessRequest()
        {
            if(Ob == null)
            {
                logger.Error($"object is null");
                return;
            }

            // Note this is not done with batch operations
            var removeRequest = new RemoveGraphicsForObjectRequest(Pane) { Ob = Ob };
            var updateReq = new UpdateGraphicsForObjectRequest(Pane) {Ob = Ob, UpdateLevel = UpdateLevel };
            // Removal runs first, so the update's translator receives the entity set looked up
            // after the object's tracking has been cleared.
            removeRequest.ProcessRequest();
            updateReq.ProcessRequest();
        }
    }
}
