using System.Drawing;
using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// base class for graphics entities that are wraps geometry key located under the window
    /// </summary>
    internal abstract class HOOPSGraphicsGeom : HOOPSGraphicsEntity
    {
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("HOOPSGraphicsGeom");

        /// <summary>
        /// Null when no geometry exists; ValidateGeomKey also sets it back to null once the native
        /// key has gone invalid.
        /// </summary>
        public HPS.GeometryKey GeomKey { get; set; }

        public virtual bool IsGeometryValid(out string msg)
        {
            msg = "";
            return true;
        }

        public bool ValidateGeomKey()
        {
            if (GeomKey == null)
            {
                return false;
            }

            // A key whose type is None no longer refers to live geometry, so its live-key entries
            // are dropped and the reference is let go.
            if (GeomKey.Type() == HPS.Type.None)
            {
                RemoveLiveKeysForThisEntity();
                GeomKey = null;
                return false;
            }

            return true;
        }

        public HOOPSGraphicsGeom(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider) { }

        public override void InitNewSegment(HPS.SegmentKey seg)
        {
            base.InitNewSegment(seg);

            // a common set of functionality is to set the face & line colors
            seg.GetMaterialMappingControl().SetEdgeColor(DisplayColor.GetHPSColorRGBA()).SetLineColor(DisplayColor.GetHPSColorRGBA());
        }

        /// <summary>
        /// computes the bounding kit of the geometry of this scene graph entity
        /// </summary>
        /// <returns>the computed bounding volume</returns>
        public override HPS.BoundingKit ComputeBoundingKit()
        {
            if (GeomKey == null)
                return new HPS.BoundingKit().Validate("(geom) null GeomKey");

            // The key path is built by hand from the key and its parent segment, then the base
            // path is appended, so it leads from the geometry up to the window.
            var kp = new HPS.KeyPath(new HPS.Key[] { GeomKey, GeomKey.Up() }); // GetKeyPath causes duplicates of 'Regeneration AttributesComputation_Framework.cpp:507: _GetSegmentPath found more than one path', this side-steps the issue
            kp.Append(_graphicsProvider.GetBaseKeyPath());

            // Net bounding takes in the transforms along the whole path.
            kp.ShowNetBounding(out var ret);
            return ret.Validate("(geom) net bounding from keypath");
        }

        /// <summary>
        /// computes the extent of the geometry of this graphics entity
        /// </summary>
        /// <returns>the computed extent setting</returns>
        public override HPS.Rectangle ComputeExtent()
        {
            if (GeomKey == null)
                return base.ComputeExtent();

            var kp = new HPS.KeyPath(new HPS.Key[] { GeomKey, GeomKey.Up() }); // GetKeyPath causes duplicates of 'Regeneration AttributesComputation_Framework.cpp:507: _GetSegmentPath found more than one path', this side-steps the issue
            kp.Append(_graphicsProvider.GetBaseKeyPath());
            kp.ComputeExtent(out var ret);
            return ret;
        }

        public override List<NVector> GetEntityVertices()
        {
            var entityVertices = new List<NVector>();
            HPS.Point[] pts = null;
            // Only shell, polygon and line keys provide points; any other key type gives an empty
            // list rather than a bounding box.
            if (GeomKey is HPS.ShellKey shKey) shKey.ShowPoints(out pts);
            if (GeomKey is HPS.PolygonKey pgKey) pgKey.ShowPoints(out pts);
            if (GeomKey is HPS.LineKey lnKey) lnKey.ShowPoints(out pts);
            if (pts == null) return entityVertices;
            foreach (var pt in pts)
                entityVertices.Add(pt.GetNVector());

            return entityVertices;
        }

        #region Highlight related

        /// <summary>
        /// gets the highlight options kit for this graphics entity, may be overriden or otherwise
        /// the default graphics context highlight hok
        /// </summary>
        /// <returns></returns>
        protected virtual HPS.HighlightOptionsKit GetHighlightHOK()
        {
            return HighlightHOK;
        }

        /// <summary>
        /// gets the highlight options kit for this graphics entity, may be overriden or otherwise
        /// the default graphics context highlight selected hok
        /// </summary>
        /// <returns></returns>
        protected virtual HPS.HighlightOptionsKit GetSelectHOK()
        {
            return SelectHOK;
        }

        /// <summary>
        /// gets the highlight options kit for this graphics entity, may be overriden or otherwise
        /// the default graphics context highlect hok
        /// </summary>
        /// <returns></returns>
        protected virtual HPS.HighlightOptionsKit GetHighlectHOK()
        {
            return HighlectHOK;
        }

        #endregion // Highlight related

        internal override void InnerUpdate()
        {
            base.InnerUpdate();

            // All nine kits fall back to the provider defaults; the base Update only fills three
            // of them.
            if (HighlightHOK == null)
                HighlightHOK = _graphicsProvider.HighlightHOK;
            if (HighlightHOKText == null)
                HighlightHOKText = _graphicsProvider.HighlightHOKText;
            if (HighlightHOKTextFilledBackground == null)
                HighlightHOKTextFilledBackground = _graphicsProvider.HighlightHOKTextFilledBackground;
            if (SelectHOK == null)
                SelectHOK = _graphicsProvider.SelectHOK;
            if (SelectHOKText == null)
                SelectHOKText = _graphicsProvider.SelectHOKText;
            if (SelectHOKTextFilledBackground == null)
                SelectHOKTextFilledBackground = _graphicsProvider.SelectHOKTextFilledBackground;
            if (HighlectHOK == null)
                HighlectHOK = _graphicsProvider.HighlectHOK;
            if (HighlectHOKText == null)
                HighlectHOKText = _graphicsProvider.HighlectHOKText;
            if (HighlectHOKTextFilledBackground == null)
                HighlectHOKTextFilledBackground = _graphicsProvider.HighlectHOKTextFilledBackground;

            var highlightHOK = GetHighlightHOK();
            var selectHOK = GetSelectHOK();
            var highlectHOK = GetHighlectHOK();

            var winHC = _graphicsProvider.WindowKey.GetHighlightControl();

            // A hidden entity is removed from the scene entirely, not just hidden, and Update()
            // rebuilds it later.
            if (!Visible)
            {
                InnerRemove(doCleanup: true);
                return;
            }
            
            // callout leader lines that are hidden out of bounds are parked in the hidden segment
            if (this is HOOPSGraphicsCalloutLeaderLine LeaderLineEntity)
            {
                if (LeaderLineEntity.OutOfBoundsHideOverride)
                {
                    if (GeomKey != null)
                    {
                        _graphicsProvider.SegMgr.GetHiddenSegment(out var hiddenSegment);
                        // Compared by instance id so the key is moved only if it is not already
                        // under the hidden segment.
                        if (GeomKey.Up().GetInstanceID() != hiddenSegment.GetInstanceID())
                        {
                            GeomKey.MoveTo(hiddenSegment);
                        }
                    }
                }
                else
                {
                    if (GeomKey != null)
                    {
                        var gkUp = GeomKey.Up();
                        _graphicsProvider.SegMgr.GetHiddenSegment(out var hiddenSegment);

                        // Only a key still parked in the hidden segment is moved back; a key
                        // already in its own segment stays where it is.
                        if (gkUp.GetInstanceID() == hiddenSegment.GetInstanceID())
                        {
                            // calloutleaderline in hidden segment, need to move out to the proper final segment
                            _graphicsProvider.SegMgr.GetSegment(this, out var seg);
                            GeomKey.MoveTo(seg);
                        }
                    }
                }
            }

            // The derived class creates or refreshes GeomKey here; the highlight state below needs
            // a valid key.
            PushToScene(); // derived entity

            if (GeomKey == null)
            {
                logger.Warn("null GeomKey after scene push");
                return;
            }
            if (GeomKey.Type() == HPS.Type.None)
            {
                logger.Warn("invalid GeomKey after scene push");
                return;
            }

            // Highlighted together with Selected uses the combined highlect kit, ahead of either
            // single state.
            if (Highlighted && Selected)
            {
                winHC.Highlight(GeomKey, highlectHOK);
            }
            else if (Selected)
            {
                winHC.Highlight(GeomKey, selectHOK);
            }
            else if (Highlighted)
            {
                winHC.Highlight(GeomKey, highlightHOK);
            }
            else
            {
                // Unhighlighting on every update clears any previous styling once both flags are
                // off.
                winHC.Unhighlight(GeomKey);
            }
        }

        internal override void InnerRemove(bool doCleanup)
        {
            base.InnerRemove(doCleanup);

            if (GeomKey != null)
            {
                // Native calls are made only while both the geometry and the window are still
                // valid; otherwise only the reference is dropped.
                if (doCleanup && GeomKey.Type() != HPS.Type.None && _graphicsProvider.WindowKey.Type() != HPS.Type.None)
                {
                    _graphicsProvider.WindowKey.GetHighlightControl().Unhighlight(GeomKey);
                    // The parent segment is read before the key is deleted, so it can be removed
                    // once it has no more contents.
                    var segUpForGeomKey = GeomKey.Up().CheckHPSObject<HPS.SegmentKey>();
                    // The live-key entry goes first, while the key's instance id can still be
                    // read.
                    RemoveLiveKey(GeomKey);
                    GeomKey?.DeleteSafe();
                    GeomKey?.Dispose();
                    GeomKey = null;
                    _graphicsProvider.SegMgr.DeleteSegmentIfEmpty(segUpForGeomKey);
                }
                else
                    GeomKey = null;
            }
        }
    }
}
