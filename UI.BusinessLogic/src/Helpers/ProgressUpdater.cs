/*
 * Holds an integer progress value and raises a change notification only when that value actually
 * changes.
 */
using GARSALIA.Core;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Helpers
{
    public class ProgressUpdater : GarsaliaLightVmBase, IUpdateProgress
    {
        private int _completed;

        public ProgressUpdater() { }

        public ProgressUpdater( int progress )
        {
            Completed = progress;
        }

        public int Completed
        {
            get { return _completed; }
            set
            {
                if (value == _completed) return;
                _completed = value;
                RaisePropertyChanged("Completed");
            }
        }

        public virtual void UpdateProgress(int progress)
        {
            Completed = progress;
        }

        /// <summary>
        /// Converts a count to a truncated percentage in double arithmetic: 1 of 3 gives 33.33,
        /// which becomes 33. A zero total reports 0 instead of dividing.
        /// </summary>
        public void UpdateProgress(ulong count, ulong total)
        {
            var intProgress = 0;
            if (total > 0)
                intProgress = (int) (count*100.0/total);

            UpdateProgress(intProgress);
        }
    }
}
