/*
 * Hands each batch of queued objects to the owning pane's OnProcessRequests.
 */
using GARSALIA.Core;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GARSALIA.GraphicsPanes
{
    class GraphicsPaneQueueProcessor : GarsaliaQueueProcessor
    {
        GraphicsPane _pane;
        public GraphicsPaneQueueProcessor(GarsaliaQueue queue, GraphicsPane pane) : base(queue)
        {
            _pane = pane;
            // Started last, after _pane is assigned, so OnProcessData can reach the pane.
            base.StartProcessor(ThreadPriority.Normal, true);
        }

        public override async Task OnProcessData(List<object> data)
        {
            _pane?.OnProcessRequests(data);
        }
    }
}
