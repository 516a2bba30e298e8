using GARSALIA.GraphicsPanes;
using UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;

namespace UI.Graphics3D.GraphicsTranslatorSets
{
    /// <summary>
    /// Makes the translator set of a new pane. Every pane role is drawn by the default
    /// translators, which read the pane's role (cross-section, report, drawing...) themselves.
    /// </summary>
    public static class GraphicsTranslatorSetFactory
    {
        public static IGraphicsTranslatorSet GetTranslatorSet(IFacade facade, IGraphicsPaneViewModel paneVm)
        {
            return new global::UI.Graphics3D.GraphicsTranslators.GraphicsTranslatorSets.DefaultTranslatorSet.DefaultTranslatorSet(facade, paneVm, typeof(DefaultTranslatorAttribute));
        }
    }
}
