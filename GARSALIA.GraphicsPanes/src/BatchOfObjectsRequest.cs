using GARSALIA.Core;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.GraphicsPanes
{
    // a batch of requests that basically just proxies all requests down onto the queue.
    internal abstract class BatchOfObjectsRequest : RequestBase
    {
        abstract protected IEnumerable<RequestBase> GetRequests();
        public IEnumerable<object> Obs { get; set; }

        public BatchOfObjectsRequest(GraphicsPane p) : base(p)
        {
        }

        public override string ToString()
        {
            return base.ToString() + $", {Obs?.Count() ?? 0} obs";
        }

        /// <summary>
        /// The batch passes the filter when at least one object passes. A null Obs throws here.
        /// </summary>
        public override bool DoesRequestPassObjectFilter()
        {
            foreach(var ob in Obs)
            {
                if(Pane.DoesObjectPassFilter(ob))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Queues the child requests instead of this batch. They are built lazily, so the filter is
        /// applied when the queue reads them.
        /// </summary>
        public override void Enqueue(GARSALIA.Core.GarsaliaQueue q)
        {
            q.Enqueue(GetRequests());
        }

        public override void ProcessRequest()
        {
            // do nothing, pass through to contained requests instead
        }
    }
}
