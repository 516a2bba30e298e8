/*
 * Registers the base callout translator, unchanged, as the default translator for point-reducible
 * callout view models.
 */
namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    using UI.BusinessLogic.ViewModels.Toys;

    [DefaultTranslator]
    internal class PointReducibleCalloutToyViewModelTranslator : CalloutToyViewModelBaseTranslator
    {
        public override System.Type GetSupportedType()
        {
            return typeof(PointReducibleCalloutViewModel);
        }
    }
}
