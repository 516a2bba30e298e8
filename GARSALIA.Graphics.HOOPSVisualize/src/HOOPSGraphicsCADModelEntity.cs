using GARSALIA.CAD;
using HPS;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Graphics entity correspond to GARSALIA.CAD.CADModelEntity
    /// </summary>
    internal class HOOPSGraphicsCADModelEntity : HOOPSGraphicsEntity, IGraphicsCADModelEntity
    {
        /// <summary>
        /// GARSALIA.CAD.CADModelEntity instance that this HOOPSGraphicsCADModelEntity is referring to
        /// </summary>
        public CADModelEntity EntityInModel { get; set; }

        /// <summary>
        /// Entity that this HOOPSGraphicsEntity is actually reflecting.
        /// EntityInModel references a GARSALIA.CAD.CADModelEntity which is a rather author-driven scene graph hierarchy.
        /// HPS scene graph hierarchy may be slightly different than this original node hierarchy, either due to post processing, or serialization issues.
        /// This provides a way to assign which HOOPSGraphicsEntity this entity reflects.
        /// </summary>
        public HOOPSGraphicsEntity OverrideEntity { get; set; }

        /// <summary>
        /// KeyPath of the HPS::Key referred to by this graphics entity
        /// </summary>
        public KeyPath EntityKeyPath { get; set; }

        public HOOPSGraphicsCADModelEntity(HOOPSGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
        }

        public override string GetSegmentGroupTags()
        {
            // An empty tag makes all CAD model entities share the same segment grouping.
            return "";
        }

        bool _wasHighlighted;
        bool _wasSelected;

        internal override void InnerUpdate()
        {
            base.InnerUpdate();

            // Falls back to the provider's shared styles when none is set on this entity.
            if (HighlightHOK == null) HighlightHOK = _graphicsProvider.HighlightHOK;
            if (SelectHOK == null) SelectHOK = _graphicsProvider.SelectHOK;
            if (HighlectHOK == null) HighlectHOK = _graphicsProvider.HighlectHOK;

            var highlight = _graphicsProvider.WindowKey.GetHighlightControl();

            // Nothing can be highlighted without a resolved key path.
            if (EntityKeyPath == null) return;

            if (EntityKeyPath.Type() == HPS.Type.None) return;

            // When an override entity is set, its flags and visibility are driven from this entity
            // and its own Update runs. This entity's key path is never highlighted then.
            if(OverrideEntity != null)
            {
                if (Selected && Highlighted)
                {
                    OverrideEntity.Selected = true;
                    OverrideEntity.Highlighted = true;
                    OverrideEntity.Visible = true;
                }
                else if (Highlighted)
                {
                    OverrideEntity.Selected = false;
                    OverrideEntity.Highlighted = true;
                    OverrideEntity.Visible = true;
                }
                else if (Selected)
                {
                    OverrideEntity.Selected = true;
                    OverrideEntity.Highlighted = false;
                    OverrideEntity.Visible = true;
                }
                else
                {
                    OverrideEntity.Selected = false;
                    OverrideEntity.Highlighted = false;
                    // The override is hidden when neither selected nor highlighted.
                    OverrideEntity.Visible = false;
                }

                OverrideEntity.Update();
                return;
            }

            // The _was flags remember the last applied state, so Highlight or Unhighlight runs
            // only on a change. This avoids stacking repeated highlights on the same path.
            if (Highlighted && Selected)
            {
                if (!_wasSelected || !_wasHighlighted)
                {
                    // Selected and highlighted together use the combined "highlect" style.
                    highlight.Highlight(EntityKeyPath, HighlectHOK);
                    _wasSelected = true;
                    _wasHighlighted = true;
                }
            }
            else if (Selected)
            {
                if (!_wasSelected || _wasHighlighted)
                {
                    highlight.Highlight(EntityKeyPath, SelectHOK);
                    _wasSelected = true;
                    _wasHighlighted = false;
                }
            }
            else if (Highlighted)
            {
                if (!_wasHighlighted || _wasSelected)
                {
                    highlight.Highlight(EntityKeyPath, HighlightHOK);
                    _wasHighlighted = true;
                    _wasSelected = false;
                }
            }
            else
            {
                if (_wasHighlighted || _wasSelected)
                {
                    highlight.Unhighlight(EntityKeyPath);
                    _wasHighlighted = false;
                    _wasSelected = false;
                }
            }
        }
    }
}
