using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.Interfaces.Graphics;

namespace UI.Graphics3D.GraphicsTranslators
{
    /// <summary>
    /// Base of every translator: knows the set it was attached to and the pane view model the set
    /// draws for. Autoscale counts all entities the translator made for the object unless a
    /// translator narrows it.
    /// </summary>
    public abstract class GraphicsTranslatorBase : IGraphicsTranslator
    {
        public GraphicsTranslatorSetBase TranslatorSet { get; internal set; }

        public IGraphicsPaneViewModel PaneVm { get; internal set; }

        public abstract Type GetSupportedType();

        public abstract void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet);

        public virtual IList<IGraphicsEntity> GetEntitiesForAutoscale(object obj, GraphicsEntitySet gfxSet)
        {
            return gfxSet?.GetAllEntities().Where(e => e != null).ToList() ?? new List<IGraphicsEntity>();
        }
    }
}
