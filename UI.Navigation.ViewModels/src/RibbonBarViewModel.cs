/*
 * Holds the ribbon mode choice for the "RibbonBar" region. The mode lives in the shared
 * ApplicationSettings instance, so SelectedRibbonMode reads it there. Every set writes it back,
 * saves the settings and raises a change notification. Modes wraps the same value in a
 * SelectableValue that lists every RibbonModes member, and user changes to it are routed back
 * through SelectedRibbonMode.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using System;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.InstrumentInterfaces;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.BusinessLogic.Helpers;

namespace UI.Navigation.ViewModels
{
    public class RibbonBarViewModel : ViewBoss
    {
        private SelectableValue<RibbonModes> _modes;
        public RibbonBarViewModel() : base(regionName: "RibbonBar")
        {
            // Assigns the stored mode to itself, which saves the settings and notifies once at
            // construction.
            SelectedRibbonMode = State.CurRibbonMode;
        }

        public RibbonModes SelectedRibbonMode
        {
            get => State.CurRibbonMode;
            set
            {
                State.CurRibbonMode = value;
                ApplicationSettings.Save();
                this.RaisePropertyChanged(nameof(SelectedRibbonMode));
            }
        }
        [Refreshable]
        public SelectableValue<RibbonModes> Modes
        {
            get
            {
                if (_modes == null)
                {
                    _modes = new SelectableValue<RibbonModes>(false, () =>
                                    Enum.GetValues(typeof(RibbonModes)).Cast<RibbonModes>()
                                , () => SelectedRibbonMode, () => Strings.Mode)
                    {
                        // Returns null, so a user change needs no command beyond updating and
                        // saving the mode.
                        OnUserChanged = () =>
                        {
                            SelectedRibbonMode = _modes.CurrentSelection;
                            return null;
                        }
                    };

                    _modes.NamerFunc = type => type.GetLocalizationKey().Translate();
                }

                return _modes;
            }
        }

        public ApplicationSettings State => OverwriteSettingsProfile<ApplicationSettings>.Instance;
        
    }
}
