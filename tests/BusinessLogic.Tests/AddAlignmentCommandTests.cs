/*
 * Adds two best-fit alignments to one instrument through AddAlignmentCommand and checks that only
 * the first becomes active. The instrument gets an identity transform and is placed under the root
 * before either command runs.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using Xunit;

namespace BusinessLogic.Tests
{
    [Collection("Managed facade")]
    public class AddAlignmentCommandTests
    {
        [Fact]
        public async Task FirstAlignmentOfAnInstrumentIsMadeActive()
        {
            var facade = await ManagedFacade.New();
            var bld = facade.Building;
            var inst = new Instrument();
            inst.InstTrans.SetIdentity();
            bld.AddInstrument(bld.Root, "Tracker", inst);

            var first = new AddAlignmentCommand(facade, inst, new AlignmentBestFit());
            await first.Run();
            Assert.True(first.NewToy.Active);

            var second = new AddAlignmentCommand(facade, inst, new AlignmentBestFit());
            await second.Run();
            Assert.False(second.NewToy.Active);
        }
    }
}
