/*
 * Pushes a script's settings object into the running application. Decimal display counts go into
 * the facade's units profile. Feature jump tolerance, graphics effects and quantizing go into the
 * shared ApplicationSettings profile instance.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using UI.BusinessLogic;
using UI.BusinessLogic.Scripting;
using UI.Settings;
using UI.Settings.Base;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Set Application Settings.")]
    public class IN_SetApplicationSettings : ScriptableCommand
    {
        [Input("The settings.")]
        public IN_ApplicationSettings Settings { get; set; }

        /// <summary>
        /// Reads the shared instance each time it is used, so writes go to whatever instance the
        /// profile holds at that moment.
        /// </summary>
        private ApplicationSettings AppSettings => OverwriteSettingsProfile<ApplicationSettings>.Instance;

        [Run("Push the settings to the applicaton")]
        public override bool Run()
        {
            // Settings must be assigned before Run; its fields are read directly with no null
            // check.
            this.Facade.Settings.UnitsProfile.LengthDecimalsDisplayed = this.Settings.LengthDecimalsDisplayed;
            this.Facade.Settings.UnitsProfile.ScaleDecimalsDisplayed = this.Settings.ScaleDecimalsDisplayed;
            this.Facade.Settings.UnitsProfile.UnitlessDecimalsDisplayed = this.Settings.UnitlessDecimalsDisplayed;
            this.Facade.Settings.UnitsProfile.AngleDecimalsDisplayed = this.Settings.AngleDecimalsDisplayed;
            this.Facade.Settings.UnitsProfile.TemperatureDecimalsDisplayed = this.Settings.TempDecimalsDisplayed;
            this.Facade.Settings.UnitsProfile.PressureDecimalsDisplayed = this.Settings.PressureDecimalsDisplayed;

            // These three values go to the application-wide profile, not to the facade's units
            // profile.
            this.AppSettings.AutoFeatureJumpTolerance = this.Settings.AutoFeatureJumpTolerance;
            this.AppSettings.GraphicsEffects = this.Settings.GraphicsEffects;
            this.AppSettings.QuantizeToNearest = this.Settings.QuantizeToNearest;

            // Always reports success, since no step here checks a result.
            return true;
        }
    }
}
