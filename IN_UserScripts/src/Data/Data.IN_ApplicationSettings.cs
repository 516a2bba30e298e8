using System;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Scripting;
using UI.Settings;
using UI.Settings.Base;

namespace IN_UserScripts.Data
{
    /// <summary>
    /// Holds a snapshot of units and application settings taken at construction; setting these
    /// properties does not write back to the application here.
    /// </summary>
    [ExposeToScripting(Description = "Application Settings Data Object.")]
    public class IN_ApplicationSettings : ScriptableObject
    {
        public IN_ApplicationSettings()
        {
            LoadDefaults();
        }
        /// <summary>
        /// Determines hoe many decimals are displayed for the length unit
        /// </summary>
        [Input("Decimals to Display for Length")]
        public int LengthDecimalsDisplayed { get; set; }

        /// <summary>
        /// Determines hoe many decimals are displayed for the scale length unit
        /// </summary>
        [Input("Decimals to Display for Scale")]
        public int ScaleDecimalsDisplayed { get; set; }

        /// <summary>
        /// Determines hoe many decimals are displayed for the unitless unit.
        /// e.g., error count.
        /// </summary>
        [Input("Decimals to Display for Unitless")]
        public int UnitlessDecimalsDisplayed { get; set; }

        /// <summary>
        /// Determines hoe many decimals are displayed for the angle unit
        /// </summary>
        [Input("Decimals to Display for Angles")]
        public int AngleDecimalsDisplayed { get; set; }

        /// <summary>
        /// Determines hoe many decimals are displayed for the temperature unit
        /// </summary>
        [Input("Decimals to Display for Temperature")]
        public int TempDecimalsDisplayed { get; set; }

        /// <summary>
        /// Determines hoe many decimals are displayed for the presssure unit
        /// </summary>
        [Input("Decimals to Display for Pressure")]
        public int PressureDecimalsDisplayed{ get; set; }
        
        /// <summary>
        /// Graphic effects settings (T/F)
        /// </summary>
        [Input("Graphics Effects")]
        public bool GraphicsEffects { get; set; }
        /// <summary>
        ///  AutoFeature Tolerance setting 
        /// </summary>
        [Input("AutoFeature Jump Tolerance")]
        public double AutoFeatureJumpTolerance { get; set; }
        /// <summary>
        /// Quantize value setting
        /// </summary>
        [Input("Quantize Values to Nearest")]
        public double QuantizeToNearest{ get; set; }

        /// <summary>
        /// Reads the overwrite profile's current instance on every access, not a cached copy.
        /// </summary>
        private ApplicationSettings Settings => OverwriteSettingsProfile<ApplicationSettings>.Instance;

        /// <summary>
        /// Decimal counts come from the units profile, while tolerance, effects and quantize come
        /// from the application settings profile.
        /// </summary>
        private  void LoadDefaults()
        {
            LengthDecimalsDisplayed = Facade.Settings.UnitsProfile.LengthDecimalsDisplayed;
            ScaleDecimalsDisplayed = Facade.Settings.UnitsProfile.ScaleDecimalsDisplayed;
            UnitlessDecimalsDisplayed = Facade.Settings.UnitsProfile.UnitlessDecimalsDisplayed;
            AngleDecimalsDisplayed = Facade.Settings.UnitsProfile.AngleDecimalsDisplayed;
            TempDecimalsDisplayed = Facade.Settings.UnitsProfile.TemperatureDecimalsDisplayed;
            PressureDecimalsDisplayed = Facade.Settings.UnitsProfile.PressureDecimalsDisplayed;
            AutoFeatureJumpTolerance = this.Settings.AutoFeatureJumpTolerance;
            GraphicsEffects = this.Settings.GraphicsEffects;
            QuantizeToNearest = this.Settings.QuantizeToNearest;
        }
        /// <summary>
        /// Overwrites every property with fixed values, for example six length decimals and a 0.15
        /// jump tolerance.
        /// </summary>
        [ScriptableMethod("Test")]
        public void Test()
        {
            LengthDecimalsDisplayed = 6;
            ScaleDecimalsDisplayed = 6;
            UnitlessDecimalsDisplayed = 6;
            AngleDecimalsDisplayed = 4;
            TempDecimalsDisplayed = 3;
            PressureDecimalsDisplayed = 4;
            AutoFeatureJumpTolerance = 0.15;
            GraphicsEffects = false;
            QuantizeToNearest = 0.0625001;
        }
  }
}
