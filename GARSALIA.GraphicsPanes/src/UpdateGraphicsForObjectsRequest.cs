/*
 * Batch request that lazily expands into one update request for each object in Obs that passes the
 * pane's filter, each carrying the batch's UpdateLevel.
 */
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    internal class UpdateGraphicsForObjectsRequest : BatchOfObjectsRequest
    {
        public int UpdateLevel { get; set; }

        public UpdateGraphicsForObjectsRequest(GraphicsPane p) : base(p)
        {
        }

        public override string ToString()
        {
            return base.ToString() + $", UpdateLevel={UpdateLevel}";
        }

        protected override IEnumerable<RequestBase> GetRequests()
        {
            // Each child also overrides DoesRequestPassObjectFilter with the same pane check.
            foreach (var ob in Obs)
            {
                if (Pane.DoesObjectPassFilter(ob))
                {
                    var childReq = new UpdateGraphicsForObjectRequest(Pane)
                               { Ob = ob, UpdateLevel = UpdateLevel };
                    yield return childReq;
                }
            }
        }
    }
}
