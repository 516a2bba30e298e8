/*
 * Runs DriftCheckJumpAndAlignCommand without a drift check, calling Do and then Undo, and checks
 * that neither step creates an alignment.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using Xunit;

namespace BusinessLogic.Tests
{
    [Collection("Managed facade")]
    public class DriftCheckJumpAndAlignCommandTests
    {
        [Fact]
        public async Task UndoAfterDoWithoutADriftCheckDoesNothing()
        {
            var facade = await ManagedFacade.New();
            var cmd = new DriftCheckJumpAndAlignCommand(facade, null, null, false);
            await cmd.Do();
            await cmd.Undo();
            Assert.Null(cmd.NewAlignment);
        }
    }
}
