using System;
using GARSALIA.Logging;
using System.Linq;
using System.Windows.Threading;
using System.Collections.Generic;
using UI.BusinessLogic.Facade;


namespace UI.WpfCore.Behaviors
{
    /// <summary>
    /// Opens a cubby once a drag has hovered over it for the whole interval, and records only the
    /// cubbies it opened itself, so Cleanup closes just those.
    /// </summary>
    public class AutoExpandTimer
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("NavTreeDragDropBehavior");

        private CubbyViewModel _currentCubbyVm;
        private readonly List<CubbyViewModel> _openedCubbyVms = new List<CubbyViewModel>();
        private readonly DispatcherTimer _timer;

        public AutoExpandTimer(int desiredMilliSeconds)
        {
            _timer = new DispatcherTimer {Interval = new TimeSpan(0, 0, 0, 0, desiredMilliSeconds)};
            _timer.Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs eventArgs)
        {
            if (!_currentCubbyVm.IsExpanded)
            {
                _currentCubbyVm.IsExpanded = true;
                // Cubbies that were already open are not recorded, so Cleanup leaves them open.
                _openedCubbyVms.Add(_currentCubbyVm);
            }

            // Fires once per hover; the timer stays stopped until UpdateTimer picks a different
            // cubby.
            _timer.Stop();
        }

        public void UpdateTimer(CubbyViewModel cubbyVm)
        {
            // Repeated calls for the same cubby must not restart the timer, or a steady hover
            // would never reach the tick.
            if (cubbyVm == _currentCubbyVm)
                return;

            logger.Debug($"Setting cubby to {cubbyVm}");

            _currentCubbyVm = cubbyVm;

            if (cubbyVm == null)
            {
                _timer.Stop();
                return;
            }

            // Stop then Start makes the interval count again from the latest change of cubby.
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// Cleans up everything that the AutExpandTimer has done.
        /// Collapses all cubbies that the object has expanded and stops the internal timer.
        /// </summary>
        public void Cleanup(List<CubbyViewModel> lastDroppedCubbyVms)
        {
            _timer.Stop();

            // Check if there is a cubby that is a direct ancestor of another and remove it accordingly, because if we
            // close the descendent we would to have to open the ancestor again afterwards.
            if (lastDroppedCubbyVms != null && lastDroppedCubbyVms.Any())
            {
                foreach (var expandedCubby in _openedCubbyVms.ToList())
                {
                    // Only the first dropped cubby is checked; opened cubbies for which
                    // IsThingInPathsToRoot holds stay open.
                    if (lastDroppedCubbyVms[0].Cubby.IsThingInPathsToRoot(expandedCubby.Cubby))
                    {
                        _openedCubbyVms.Remove(expandedCubby);
                    }
                }
            }

            _openedCubbyVms.ForEach(cubbyVm => cubbyVm.IsExpanded = false);
        }
    }
}
