using GARSALIA.Core;

namespace UI.BusinessLogic.ViewModels
{
    /// <summary>
    /// The step
    /// </summary>
    public enum GettingStartedSteps
    {
        /// <summary>
        /// The welcome page
        /// </summary>
        WelcomePage,

        /// <summary>
        /// The default instrument page
        /// </summary>
        DefaultInstrumentPage,

        /// <summary>
        /// The units and precision page
        /// </summary>
        UnitsAndPrecisionPage,

        /// <summary>
        /// The configure GDT
        /// </summary>
        ConfigureGDT
    }
}
