/*
 * Reuses the regional value callout drawing for the cross-section callout view model, which that
 * drawing hides outside cross-section views.
 */
namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    using UI.BusinessLogic.ViewModels.Toys;

    [DefaultTranslator]
    internal class CrossSectionRegionalCalloutToyViewModelTranslator : RegionalValueCalloutToyViewModelTranslator
    {
        public override System.Type GetSupportedType()
        {
            return typeof(CrossSectionRegionalCalloutToyViewModel);
        }
    }
}
