/*
 * Batch request that lazily yields one single-object remove request for each object in Obs that
 * passes the pane's filter; objects that fail the filter produce nothing.
 */
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    internal class RemoveGraphicsForObjectsRequest : BatchOfObjectsRequest
    {
        public RemoveGraphicsForObjectsRequest(GraphicsPane p) : base(p)
        {
        }

        protected override IEnumerable<RequestBase> GetRequests()
        {
            foreach (var ob in Obs)
            {
                if (Pane.DoesObjectPassFilter(ob))
                {
                    var childReq = new RemoveGraphicsForObjectRequest(Pane)
                    { Ob = ob };
                    yield return childReq;
                }
            }
        }
    }
}
