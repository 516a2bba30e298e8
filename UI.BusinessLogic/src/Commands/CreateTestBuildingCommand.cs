/*
 * Fills the current building with test data through the metrology test data builder, then requests
 * a dirt sweep; Undo does nothing, so the added content stays.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class CreateTestBuildingCommand : UI.BusinessLogic.Base.CommandBase
    {
        public CreateTestBuildingCommand(IFacade facade) : base(facade)
        {

        }

        public override async Task Do()
        {
            MetrologyBuildingTestDataBuilder.BuildTestBuilding(Facade.Building);
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
        }

        public override string Description { get; set; }
    }
}
