/*
 * Region view model for "RibbonButtons" that only exposes the shared ApplicationSettings instance
 * as State for bindings.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels
{
    public class RibbonBarButtonsViewModel : ViewBoss
    {
        public ApplicationSettings State => OverwriteSettingsProfile<ApplicationSettings>.Instance;
        public RibbonBarButtonsViewModel() : base(regionName: "RibbonButtons")
        {
        }
    }
}
