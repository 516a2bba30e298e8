/*
 * Checks that a recent-instrument ribbon item for a model with no add-in info shows the bad-name
 * header. Running its load command and draining the facade's command queue must not throw. An
 * active facade is set up first and disposed in finally.
 */
using System.Threading.Tasks;
using UI.Navigation.ViewModels.Ribbon;
using Xunit;
using Strings = UI.Localization.Strings;

namespace Navigation.Tests
{
    public class InstrumentRibbonViewModelTests
    {
        [Fact]
        public async Task RecentInstrument_WithNoAddInInfo_ShowsTheBadNameHeader_AndClickingItDoesNotThrow()
        {
            // The load command needs the active facade and its command runner.
            var facade = await NavigationJobsTests.NewActiveFacade();
            try
            {
                var item = new InstrumentRibbonViewModel.InstrumentItem("No_Such_Instrument_Model");
                Assert.Equal(Strings.Bad_Instrument_Name, item.InstrumentHeaderName);

                item.LoadInstrument.Execute(null);
                // Waits until the queued load has run, so any failure happens inside the test and
                // before the facade is disposed.
                await facade.CommandRunner.WaitForQueueToEmpty();
            }
            finally
            {
                facade.Dispose();
            }
        }
    }
}
