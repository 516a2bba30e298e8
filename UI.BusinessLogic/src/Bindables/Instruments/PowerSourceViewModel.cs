/*
 * Lists the power objects of an instrument's power source as PowerObjectWrapper items. The source
 * is fetched through a delegate on each use, and every refresh throws away the wrappers and builds
 * new ones from the current source.
 */
using System;
using System.Linq;
using GARSALIA.Instruments;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class PowerSourceViewModel : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly Func<PowerSource> _getPowerSource;
        private readonly LiveInstrumentViewModel _liveInstrumentVm;   // Only used for its name.

        /// <summary>
        /// The delegate runs on each access and may return null.
        /// </summary>
        private PowerSource PowerSource => _getPowerSource();

        [Refreshable]
        public SafeObservableCollection<PowerObjectWrapper> PowerObjects { get; } = new SafeObservableCollection<PowerObjectWrapper> { NeverOnUiThread = false };

        public PowerSourceViewModel(IFacade facade, Func<PowerSource> getPowerSource, LiveInstrumentViewModel liveInstrumentVm)
        {
            _facade = facade;
            _getPowerSource = getPowerSource;
            _liveInstrumentVm = liveInstrumentVm;
            UpdatePowerObjects();
        }

        private void UpdatePowerObjects()
        {
            PowerObjects.Clear();
            // Each wrapper reads the instrument name from the live view model when asked, not when
            // built.
            PowerObjects.AddRange(PowerSource?.PowerObjects.Select(p => new PowerObjectWrapper(_facade, p, () => _liveInstrumentVm.InstToyVM.Name)));
        }

        public bool IsVisible
        {
            get
            {
                // Hidden with no source or if any entry is null; an empty list passes All and is
                // visible.
                return PowerSource != null && PowerSource.PowerObjects.All(po => po != null);
            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // Visibility is raised before the list is rebuilt.
            RaisePropertyChanged(nameof(IsVisible));
            UpdatePowerObjects();
        }
    }
}
