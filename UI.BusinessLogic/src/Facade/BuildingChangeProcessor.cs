/*
 * Drains a GarsaliaQueue with a processor started in the constructor, handing each batch to the
 * building change handler.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
    public class BuildingChangeProcessor : GarsaliaQueueProcessor
    {
        private IBuildingChangeHandler _facadeHandler;

        public BuildingChangeProcessor(IBuildingChangeHandler handler, GarsaliaQueue queueToProcess) : base(queueToProcess)
        {
            _facadeHandler = handler;
            StartProcessor();
        }

        public override async Task OnProcessData(List<object> data)
        {
            // The lambda reads QueueShieldActive on each call, so a shield raised mid-batch stops
            // the handler's packet loop.
            await _facadeHandler.HandleBuildingChanges(data, () => QueueShieldActive);
        }
    }
}
