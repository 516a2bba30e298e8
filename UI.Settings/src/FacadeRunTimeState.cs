/*
 * Holds a single flag for quick-comparison mode behind the facade runtime-state interface.
 */
using UI.Interfaces;
using UI.Settings.Base;

namespace UI.Settings
{
    public class FacadeRunTimeState : SettingsViewModelBase, UI.Interfaces.Data.IFacadeRunTimeState
    {
        private bool _quickComparisonMode;
        public bool QuickComparisonMode
        {
            get { return _quickComparisonMode; }
            set
            {
                // Raises PropertyChanged only when the value really changes, so setting the same
                // value again notifies nobody.
                if (value != _quickComparisonMode)
                {
                    _quickComparisonMode = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
