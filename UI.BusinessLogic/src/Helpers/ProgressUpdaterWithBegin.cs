/*
 * Fires OnProgessBegun when progress first rises above zero, before the new value is stored; a
 * reset to zero re-arms it.
 */
using System;

namespace UI.BusinessLogic.Helpers
{
    public class ProgressUpdaterWithBegin : ProgressUpdater
    {
        public Action OnProgessBegun { get; set; } = null!;

        public override void UpdateProgress(int progress)
        {
            if (Completed == 0 && progress > 0)
                OnProgessBegun?.Invoke();

            base.UpdateProgress(progress);
        }
    }
}
