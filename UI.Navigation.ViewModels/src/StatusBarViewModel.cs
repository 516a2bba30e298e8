/*
 * Backs the status bar by exposing the application runtime state, a working frame selector and a
 * length unit selector. The length unit selector reads its current value from the active Facade's
 * unit profile. When the user changes it, it returns a SetWorkingLengthUnitCommand for the new
 * unit instead of writing the settings directly. Because that value depends on the Facade,
 * swapping the Facade triggers a refresh of the selector.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Navigation.ViewModels.Dialog;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.Navigation.ViewModels
{
    public class StatusBarViewModel : ViewBoss
    {
        private SelectableValue<UnitOfLength.UnitType> _lengthUnits;
        public ApplicationRuntimeState RunState => ApplicationRuntimeState.Instance;
        public StatusBarViewModel() : base(regionName: "StatusBar") {
            SelectWorkingFrame = new SelectWorkingFrameViewModel();
        }
        protected override async System.Threading.Tasks.Task OnFacadeSwappedOut(object param)
        {
            await base.OnFacadeSwappedOut(param);
            Facade.RequestRefresh(LengthUnits);
        }

        [Refreshable]
        public SelectWorkingFrameViewModel SelectWorkingFrame { get; }

        [Refreshable]
        public SelectableValue<UnitOfLength.UnitType> LengthUnits
        {
            get
            {
                if (_lengthUnits == null)
                {

                    // Falls back to the enum's default value while no Facade is set, and passes an
                    // empty string as the title.
                    _lengthUnits = new SelectableValue<UnitOfLength.UnitType>(false, () => UnitsOptionsViewModel.GetOrderedLengthUnits, () => Facade?.Settings.UnitsProfile.LengthUnits ?? default(UnitOfLength.UnitType)
                    , () => string.Empty
                     )
                    { OnUserChanged = () => new SetWorkingLengthUnitCommand(Facade, _lengthUnits.CurrentSelection) };

                    _lengthUnits.NamerFunc = v => v.GetLocalizationKey(false).Translate();
                }
                return _lengthUnits;
            }
        }
       

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // Re-raises RunState so that bindings on it read its values again under the new
            // culture.
            this.RaisePropertyChanged(nameof(RunState));
        }


    }



}
