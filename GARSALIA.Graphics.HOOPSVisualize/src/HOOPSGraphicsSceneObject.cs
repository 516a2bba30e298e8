/*
 * Includes a segment supplied through Data into the object's own segment and styles it. A push
 * made before Data holds a SegmentKey only fetches the segment and marks the object as awaiting
 * data. The first push that has one applies attributes, includes the segment, sets its static
 * model and registers the object's segment as live; later pushes only reapply attributes.
 * InnerRemove unregisters that live key before the base cleanup.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Logging;
using HPS;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class HOOPSGraphicsSceneObject : HOOPSGraphicsContainer, IGraphicsSceneObject
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsSceneObject");

        public object Data { get; set; }
        public bool OverrideColorRGB { get; set; }

        /// <summary>
        /// Set when a push found no SegmentKey in Data, so the next push that has data still does
        /// the one-time include.
        /// </summary>
        private bool _awaitingData;

        public HOOPSGraphicsSceneObject(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
        }

        public override string GetSegmentGroupTags()
        {
            // The tags are just the object's ID.
            return this.ID;
        }

        /// <summary>
        /// update segment visibility, attributes etc
        /// </summary>
        protected override void UpdateSegmentAttributes()
        {
            if (this.SegKey == null) { return; }

            this.SegKey.CheckHPSObject();

            SegmentKey seg = this.SegKey;

            // Material mapping and attribute locks are unset first, so turning OverrideColorRGB
            // off drops the earlier face color and face lock.
            seg.GetMaterialMappingControl().UnsetEverything();

            seg.GetAttributeLockControl().UnsetEverything();

            base.UpdateSegmentAttributes();

            var clr = this.DisplayColor.GetHPSColorRGBA();

            // When overriding, the display color replaces the face color and both material face
            // and edge are locked; otherwise only the face alpha comes from the display color and
            // only edges are locked.
            if (this.OverrideColorRGB)
            {
                seg.GetMaterialMappingControl().SetFaceColor(clr);

                seg.GetAttributeLockControl()
                        .SetLock(AttributeLock.Type.MaterialFace)
                        .SetLock(AttributeLock.Type.MaterialEdge);
            }
            else
            {
                seg.GetMaterialMappingControl().SetFaceAlpha(clr.alpha);

                seg.GetAttributeLockControl()
                        .SetLock(AttributeLock.Type.MaterialEdge);
            }
        }

        protected override void UpdateHOKs(ref HighlightOptionsKit highlight, ref HighlightOptionsKit select, ref HighlightOptionsKit highlect)
        {
            // The provider's CAD highlight, select and highlect kits replace whatever kits are
            // passed in.
            highlight = _graphicsProvider.HighlightCADHOK;
            select = _graphicsProvider.SelectCADHOK;
            highlect = _graphicsProvider.HighlectCADHOK;
        }

        protected override void PushToScene()
        {
            // Trace: a first push with Data null sets _awaitingData; a second push with Data is
            // then still treated as new.
            bool isNew = this.SegKey == null || this._awaitingData;

            _graphicsProvider.SegMgr.GetSegment(this, out var seg);
            this.SegKey = seg;

            SegmentKey meta = this.Data as SegmentKey;
            if (meta == null) { this._awaitingData = isNew; return; }

            meta.CheckHPSObject();

            this.UpdateSegmentAttributes();

            // The include and live key are only set up on the first push that has Data; later pushes only
            // refresh attributes.
            if (!isNew) { return; }

            this._awaitingData = false;

            IncludeKey iKey = SegKey.IncludeSegment(meta).CheckHPSObject();
            meta.GetPerformanceControl().SetStaticModel(Performance.StaticModel.AttributeSpatial);

            this.AddLiveKey(this.SegKey);
        }

        internal override void InnerRemove(bool doCleanup)
        {
            // Only a cleanup removal unregisters the live segment key.
            if (doCleanup && this.SegKey != null)
            {
                this.RemoveLiveKey(this.SegKey);
            }

            base.InnerRemove(doCleanup);
        }
    }

}
