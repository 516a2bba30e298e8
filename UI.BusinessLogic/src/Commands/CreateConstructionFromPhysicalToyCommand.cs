/*
 * Command that turns one given physical toy into a construction under the parent cubby and then
 * requests a dirt sweep. It uses the base class defaults for name, index, guide point and
 * projection.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateConstructionFromPhysicalToyCommand : CreateConstructionFromPhysicalToyCommandBase
    {
        public PhysicalToy PhysicalToy { get; set; }

        public CreateConstructionFromPhysicalToyCommand(IFacade facade,
            Cubby parentCubby, PhysicalToy physToy) :
            base(facade, parentCubby)
        {
            PhysicalToy = physToy;
        }

        public override async Task Do()
        {
            // A null PhysicalToy makes the base helper return null without creating anything, but
            // the sweep is still requested.
            await CreateConstructionForPhysicalToy(PhysicalToy);
            RequestDirtSweep();
        }

        public override string Description { get => Strings.ExtractFeaturesFromCadUsingPointsMenuTitle; set { } }
    }
}
