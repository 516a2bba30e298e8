/*
 * Checks that the duplicate-resource-value scan ends, rather than hanging, when the resx it reads
 * cannot be found. The test watches PropertyChanged for Searching becoming false, starts the scan,
 * and waits at most 30 seconds for that signal.
 */
using System;
using System.Threading.Tasks;
using UI.Settings;
using UI.WpfCore.ViewModels;
using Xunit;

namespace Navigation.Tests
{
    public class DuplicateResourceValuesViewModelTests
    {
        [Fact]
        public async Task Scan_WithoutTheResxFile_EndsTheSearch()
        {
            // The factory supplies an empty status collection for the scan to fill.
            var vm = new DuplicateResourceValuesViewModel(() => new SafeObservableCollection<ResXStatus>());
            var ended = new TaskCompletionSource<bool>();
            // Subscribed before the scan starts so that a scan ending at once is not missed.
            vm.PropertyChanged += (s, e) =>
            {
                // TrySetResult, because Searching may be reported false more than once.
                if (e.PropertyName == nameof(vm.Searching) && !vm.Searching)
                    ended.TrySetResult(true);
            };

            // run from the test folder, where the resx the scan reads is not
            vm.FindDuplicateValues();

            // WhenAny returns whichever task finishes first. If the 30-second delay wins,
            // Assert.Same fails instead of the test hanging.
            Assert.Same(ended.Task, await Task.WhenAny(ended.Task, Task.Delay(TimeSpan.FromSeconds(30))));
            Assert.False(vm.Searching);
        }
    }
}
