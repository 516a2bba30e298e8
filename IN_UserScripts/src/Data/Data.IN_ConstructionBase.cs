/*
 * Shared script wrapper for construction toy view models, exposing the actual result, the nominal
 * and the tolerance colorizer. Actual uses the Wrap extension on the actual toy and Nominal calls
 * ObjectFactory.Wrap directly, both on each read, while the colorizer wrapper is cached.
 */
using IN_UserScripts.Actions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;

namespace IN_UserScripts.Data
{
    public abstract class IN_ConstructionBase<TConstructionToyViewModel>
        : Base.IN_DataTyped<TConstructionToyViewModel>
        where TConstructionToyViewModel : IConstructionToyVmBase
    {
        public IN_ConstructionBase(TConstructionToyViewModel toy) : base(toy)
        {
        }
        /// <summary>
        /// This is the actual measurement result of the input.
        /// </summary>
        [Output("Measurement result of the input")]
        public Base.IN_Data Actual => ViewModel.ActualToy.Wrap();

        /// <summary>
        /// The Nominal
        /// </summary>
        [Output("The Nominal")]
        public Base.IN_Data Nominal => ObjectFactory.Wrap(ViewModel.NominalToy);

        private IN_Colorizer _colorizer;
        /// <summary>
        /// Gets the colorizer.
        /// </summary>
        /// <value>
        /// The colorizer.
        /// </value>
        [Output("The colorizer for the Tolerance Settings")]
        public IN_Colorizer Colorizer
        {
            get
            {
                if (_colorizer != null)
                    return _colorizer;
                // Only view models that implement IProvideColorizationSettingsViewModel and have a
                // ColorizerBindable get a colorizer. Otherwise null is returned and the check runs
                // again next time.
                if((ViewModel as IProvideColorizationSettingsViewModel)
                    ?.ToleranceSettingsBindable
                    ?.ColorizerBindable is ColorizerBindable colorizer)
                    _colorizer = new IN_Colorizer(colorizer);
                return _colorizer;
            }
        }
    }
}
