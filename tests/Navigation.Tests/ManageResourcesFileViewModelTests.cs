/*
 * Checks that the resource-file scan ends when neither the source tree nor the resx is present.
 * The test listens for Searching turning false, starts FindFiles, and fails if that does not
 * happen within 30 seconds. An active facade is created first and disposed afterwards.
 */
using System;
using System.Threading.Tasks;
using UI.WpfCore.ViewModels;
using Xunit;

namespace Navigation.Tests
{
    public class ManageResourcesFileViewModelTests
    {
        [Fact]
        public async Task Scan_WithoutTheSourceTree_EndsTheSearch()
        {
            // The scan runs with an active facade in place, as the program runs it.
            var facade = await NavigationJobsTests.NewActiveFacade();
            try
            {
                var vm = new ManageResourcesFileViewModel();
                var ended = new TaskCompletionSource<bool>();
                // Hooked up before FindFiles, so an immediate end is seen. TrySetResult tolerates
                // repeated notifications.
                vm.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(vm.Searching) && !vm.Searching)
                        ended.TrySetResult(true);
                };

                // run from the test folder, where the sources and the resx the scan reads are not
                vm.FindFiles();

                // If the delay finishes first, Assert.Same fails, so a hung scan fails after 30
                // seconds instead of blocking the run.
                Assert.Same(ended.Task, await Task.WhenAny(ended.Task, Task.Delay(TimeSpan.FromSeconds(30))));
                Assert.False(vm.Searching);
            }
            finally
            {
                // Disposed even when the assertions fail, so the next test starts with no leftover
                // facade.
                facade.Dispose();
            }
        }
    }
}
