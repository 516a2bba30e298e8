/*
 * Asks the user which units to assume for a CAD model that has none, and whether to go on. The
 * embedded settings view model lists every CADModelUnits value except Unknown, shows the current
 * preference from the shared CAD settings profile and writes the user's choice straight back to
 * it. OK sets Continue to true and closes; Cancel closes and leaves Continue false, which the
 * caller reads after the dialog closes.
 */
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using GARSALIA.CAD;
using Prism.Commands;
using UI.BusinessLogic.DisplayProperties;

namespace UI.BusinessLogic.ViewModels
{
    public class UnitlessCadPromptViewModel : ViewBoss
    {
        public CADSettingsViewModel Settings { get; } = new CADSettingsViewModel();

        public UnitlessCadPromptViewModel() : base(new WindowParameters { OwnedBy = null, SizeToContent = true }, null)
        {
        }

        public override string Title => Strings.Unitless_CAD;

        public string FileName { get; set; }

        /// <summary>
        /// Continue is set before ForceClose so it is already true when the closed dialog is
        /// inspected.
        /// </summary>
        public ICommand OnOk => new DelegateCommand(() =>
        {
            Continue = true;
            ForceClose();
        });

        public ICommand OnCancel => new DelegateCommand(ForceClose);

        /// <summary>
        /// Stays false unless OK is chosen, so closing by any other way reports no.
        /// </summary>
        public bool Continue { get; private set; }
    }

    public class CADSettingsViewModel : ViewModelBase
    {
        private SelectableValue<CADModelUnits> _preferredImportUnits;

        /// <summary>
        /// Reads the profile Instance on each access rather than keeping a copy in this view model.
        /// </summary>
        public global::UI.Settings.CADSettings CADSettings => global::UI.Settings.Base.OverwriteSettingsProfile<global::UI.Settings.CADSettings>.Instance;

        public SelectableValue<CADModelUnits> PreferredImportUnits
        {
            get
            {
                if (_preferredImportUnits == null)
                {
                    // Options are rebuilt from the enum each time the delegate runs, leaving out
                    // Unknown; the current value comes from the settings profile.
                    _preferredImportUnits = new SelectableValue<CADModelUnits>(
                        false, 
                        () => typeof(CADModelUnits).GetEnumValues().OfType<CADModelUnits>()
                            .Where(u => u != CADModelUnits.Unknown), 
                        () => CADSettings.PreferredImportCADModelUnits, 
                        () => Strings.ImportUnitlessCadIn);

                    // Each user change is stored into the settings profile immediately, with no OK
                    // step in between.
                    _preferredImportUnits.OnUserChanged = () =>
                    {
                        CADSettings.PreferredImportCADModelUnits = _preferredImportUnits.CurrentSelection;
                        return null;
                    };

                    // Each option's display name comes from its enum localization key, translated.
                    _preferredImportUnits.NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate();
                }

                return _preferredImportUnits;
            }
        }

        public CADSettingsViewModel() : base(true, true)
        {
        }
    }
}
