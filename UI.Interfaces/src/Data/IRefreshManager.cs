using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UI.Interfaces.Data {
    public interface IRefreshManager {
        /// <summary>
        /// The delegate returns Task&lt;bool&gt;; update response stays paused while it runs.
        /// </summary>
        Task ExecuteWithPausedUpdateResponse(Func<Task<bool>> task);

        /// <summary>
        /// Awaitable method that will wait until the refresh manager has caught up on requests
        /// </summary>
        Task WaitForRefreshesToComplete();

        void RequestRefresh(IRefreshable item);

        /// <summary>
        /// Batch form of the single-item RequestRefresh.
        /// </summary>
        void RequestRefresh(IEnumerable<IRefreshable> refreshables);
    }
}
