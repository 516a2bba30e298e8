/*
 * Batch request that expands into one remove-and-update request for each object in Obs that passes
 * the pane's filter, all sharing the batch's UpdateLevel.
 */
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    internal class RemoveAndUpdateGraphicsForObjects : BatchOfObjectsRequest
    {
        public int UpdateLevel { get; set; }

        public RemoveAndUpdateGraphicsForObjects(GraphicsPane p) : base(p)
        {
        }

        public override string ToString()
        {
            return base.ToString() + $", UpdateLevel={UpdateLevel}";
        }

        protected override IEnumerable<RequestBase> GetRequests()
        {
            // Lazy iterator: the filter runs and children are built only when the sequence is
            // enumerated, and a null Obs throws only then.
            foreach (var ob in Obs)
            {
                if (Pane.DoesObjectPassFilter(ob))
                {
                    var childReq = new RemoveAndUpdateGraphicsForObject(Pane)
                        { Ob = ob, UpdateLevel = UpdateLevel };
                    yield return childReq;
                }
            }
        }
    }
}
