/*
 * Copies the selected and highlighted state of a CAD model wrapper onto its existing CAD model
 * graphics entity and refreshes it. A non-wrapper object is ignored.
 */
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using System;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CADModelEntityWrapperTranslator : GraphicsTranslatorBase
    {
        public override Type GetSupportedType()
        {
            return typeof(CADModelEntityWrapper);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            if (!(obj is CADModelEntityWrapper wrapper))
            {
                return;
            }
            // This method never creates an entity, so a wrapper whose set holds no CAD model
            // entity is left without graphics.
            if (!(gfxSet.GetEntity() is IGraphicsCADModelEntity gfxCadModel))
            {
                return;
            }
            gfxCadModel.Selected = wrapper.Selected;
            gfxCadModel.Highlighted = wrapper.Highlighted;
            gfxCadModel.Update();
        }
    }
}
