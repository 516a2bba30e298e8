/*
 * Drains a GarsaliaQueue of building notifications: each dequeued batch, as a list of objects, is
 * awaited through the injected handler's HandleBuildingNotifications, and processing starts from
 * the constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;

namespace UI.BusinessLogic.Facade
{
    public class BuildingNotificationProcessor : GarsaliaQueueProcessor
    {
        private IProcessBuildingNotifications Data { get; }

        public BuildingNotificationProcessor(IProcessBuildingNotifications data, GarsaliaQueue queueToProcess) : base(queueToProcess)
        {
            Data = data;

            // Data is assigned before starting so the first batch already has a handler.
            StartProcessor(System.Threading.ThreadPriority.Normal, true);
        }

        public override async Task OnProcessData(List<object> data)
        {
            await Data.HandleBuildingNotifications(data);
        }
    }
}
