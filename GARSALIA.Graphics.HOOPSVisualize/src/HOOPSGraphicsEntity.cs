using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Base class for all graphics entities that can be rendered by the HOOPS visualize graphics provider
    /// </summary>
    internal abstract class HOOPSGraphicsEntity : IGraphicsEntity
    {
        /// <summary>
        /// Serial numbers are shared by every entity type and are handed out under _serialNumLock,
        /// so entities built on different threads never get the same number.
        /// </summary>
        private static int _nextSerialNum = 0;
        private static object _serialNumLock = new object();

        /// <summary>
        /// Each class keeps its own logger name, so log lines show which layer produced them.
        /// </summary>
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("HOOPSGraphicsEntity");

        #region Properties

        /// <summary>
        /// Every scene call goes through this provider; the constructor stores it without checking
        /// it, so a null provider fails on first use rather than at construction.
        /// </summary>
        protected HOOPSGraphicsProvider _graphicsProvider;

        private int _serialNum;
        /// <summary>
        /// uniquely identifies this entity (across all entity instances, regardless of the visualize provider being used)
        /// </summary>
        public int SerialNum
        {
            get
            {
                return _serialNum;
            }
        }

        /// <summary>
        /// uniquely identifies this entity (across all entity instances, regardless of the visualize provider being used)
        /// </summary>
        public string ID
        {
            get
            {
                // Combines the runtime type name with the serial number, e.g. a set entity with
                // serial 7 gives "HOOPSGraphicsSet-7".
                return GetType().Name + "-" + SerialNum.ToString();
            }
        }

        /// <summary>
        /// where the entity lives in 3D
        /// </summary>
        public NTransform Frame { get; set; }

        /// <summary>
        /// the display color of the entity
        /// </summary>
        public System.Drawing.Color DisplayColor { get; set; }

        /// <summary>
        /// The user is able to store information in the graphics entity that is persisted across a reload of the model
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// The user is able to store an index in the graphics entity that is persisted across a reload of the model
        /// </summary>
        public int UserIndex { get; set; }

        /// <summary>
        /// if the entity is extracted from a cad entity, this will be the underlying geometry
        /// </summary>
        public GeometryBase ExtractedGeom { get; set; }

        /// <summary>
        /// whether or not this entity will be visible when the graphics provider is Update()'d
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// whether or not this entity is highlighted (as in hovered over) when the graphics provider is Update()'d
        /// </summary>
        public bool Highlighted { get; set; }

        /// <summary>
        /// the highlight options kit for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit HighlightHOK { get; set; }

        /// <summary>
        /// the highlight options kit text attributes for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit HighlightHOKText { get; set; }

        /// <summary>
        /// the highlight options kit text filled background attributes for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit HighlightHOKTextFilledBackground { get; set; }

        /// <summary>
        /// the select options kit for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit SelectHOK { get; set; }

        /// <summary>
        /// the select options kit text attributes for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit SelectHOKText { get; set; }

        /// <summary>
        /// the select options kit text filled background attributes for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit SelectHOKTextFilledBackground { get; set; }

        /// <summary>
        /// the highlect options kit for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit HighlectHOK { get; set; }

        /// <summary>
        /// the highlect options kit text attributes for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit HighlectHOKText { get; set; }

        /// <summary>
        /// the highlect options kit text filled background attributes for this entity used when the graphics provider is Update()'d
        /// </summary>
        public HPS.HighlightOptionsKit HighlectHOKTextFilledBackground { get; set; }

        private bool _selected;
        /// <summary>
        /// whether or not the entity is currently selected (as in clicked)
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
            }
        }

        /// <summary>
        /// whether or not this entity participates in hit-testing within the graphics provider
        /// </summary>
        public bool HitTestable { get; set; }

        /// <summary>
        /// whether or not the user can interact with the entity (move it by dragging the mouse / indicating interaction with a widget)
        /// </summary>
        public bool Draggable { get; set; }

        /// <summary>
        /// if true the entity will never be occluded: always rendered in front of everything else
        /// </summary>
        public bool Overlay { get; set; }

        /// <summary>
        /// a z displacement applied at the segment level, as regards the entity, which will nudge the entity's position
        /// before rendering: useful for making relative entities that need to be rendered in and about the same region 
        /// distinguishable
        /// </summary>
        public int ZDisplacement { get; set; }

        /// <summary>
        /// a flag indicating the client constrains the graphics entity to render always on top 
        /// </summary>
        public bool AlwaysOnTop { get; set; }
        
        /// <summary>
        /// the near depth range if AlwaysOnTop==true, note: this should be set to close to 0
        /// </summary>
        public double AlwaysOnTopDepthRangeNear { get; set; }

        /// <summary>
        /// the far depth range if AlwaysOnTop==true, note: this should be set to close to 0
        /// </summary>
        public double AlwaysOnTopDepthRangeFar { get; set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// projects a global point to 2D. 3D to 2D functionality is wrapped up in the entity in order to make available
        /// independent from the graphics provider
        /// </summary>
        /// <param name="pt">the point to project</param>
        /// <returns>the projected point in 2D, contained in a PointAndNormal structure, the normal represents the view plane normal</returns>
        public virtual PointAndNormal ProjectPoint(NVector pt)
        {
            // the base implementation passes the point through with a view plane normal along +Z
            return new PointAndNormal()
            {
                point = new NVector(pt),
                normal = new NUnitVector(0, 0, 1)
            };
        }

        /// <summary>
        /// returns true if the view has a padding area around the periphery according to the passed in parameters
        /// </summary>
        /// <param name="horzPaddingWindowUnits">the viewable horizontal padding area amount</param>
        /// <param name="vertPaddingWindowUnits">the viewable vertical padding area amount</param>
        /// <param name="checkAtCameraState">if null, check at current camera state other use check at this camera state and restore</param>
        /// <returns></returns>
        public bool IsCompletelyInView(double horzPaddingWindowUnits, double vertPaddingWindowUnits, CameraState checkAtCameraState = null)
        {
            // Stays null when the check runs at the current camera, and that null is what tells
            // each exit below to skip restoring the camera.
            CameraState prevCameraState = null;

            if (checkAtCameraState != null)
            {
                prevCameraState = _graphicsProvider.GetCameraState();
                // The camera is switched with a zero second argument so the projection below sees
                // the requested state straight away.
                _graphicsProvider.SetCameraState(checkAtCameraState, 0);
            }

            // Normalized window space runs from -1 to 1 on each axis, so padding shrinks that
            // range from both sides: a padding of 0.1 accepts x from -0.9 to 0.9.
            float horzCheckMin = -1 + (float)horzPaddingWindowUnits;
            float horzCheckMax = 1 - (float)horzPaddingWindowUnits;
            float vertCheckMin = -1 + (float)vertPaddingWindowUnits;
            float vertCheckMax = 1 - (float)vertPaddingWindowUnits;

            #region By BoundingKit

            // The fast check projects the eight corners of the bounding box; if the box fits, the
            // entity fits.
            ComputeBoundingKit().Validate("IsCompletelyInView").ShowVolume(out var ignore, out var cuboid);

            var pointArray = new HPS.Point[8];
            cuboid.Generate_Cuboid_Points(pointArray);

            var kp = _graphicsProvider.GetBaseKeyPath();

            var screenToScreenIsCompletelyInView = true;
            foreach (var cubePointOrig in pointArray) 
            {
                // Every early return must first put back the camera it changed, otherwise the
                // caller is left looking through checkAtCameraState.
                if (!kp.ConvertCoordinate(HPS.Coordinate.Space.World, cubePointOrig, HPS.Coordinate.Space.Normalized, out var cubePointSlow))
                {
                    if (prevCameraState != null) _graphicsProvider.SetCameraState(prevCameraState, 0);
                    return false; // didn't convert for whatever reason
                }

                // The loop keeps going after a point falls outside, so one that fails to convert
                // still ends the check with false.
                if (cubePointSlow.x > horzCheckMax || cubePointSlow.x < horzCheckMin || cubePointSlow.y > vertCheckMax || cubePointSlow.y < vertCheckMin)
                {
                    screenToScreenIsCompletelyInView = false;
                }
            }

            // If the box fits, the vertex pass is skipped; that pass only runs because a box can
            // stick out where the real geometry does not.
            if (screenToScreenIsCompletelyInView)
            {
                if (prevCameraState != null) _graphicsProvider.SetCameraState(prevCameraState, 0);
                return true;
            }

            #endregion // By BoundingKit

            #region By entity vertices

            // The second pass tests actual vertices, which can all lie inside the padded window
            // even when a box corner does not.
            var entityVertices = GetEntityVertices();

            var screenToScreenIsCompletelyInView2 = true;
            foreach (var entityVertex in entityVertices)
            {
                if (!kp.ConvertCoordinate(HPS.Coordinate.Space.World, entityVertex.GetHPSPoint(), HPS.Coordinate.Space.Normalized, out var cubePointSlow))
                {
                    if (prevCameraState != null) _graphicsProvider.SetCameraState(prevCameraState, 0);
                    return false; // didn't convert for whatever reason
                }

                if (cubePointSlow.x > horzCheckMax || cubePointSlow.x < horzCheckMin || cubePointSlow.y > vertCheckMax || cubePointSlow.y < vertCheckMin)
                {
                    screenToScreenIsCompletelyInView2 = false;
                }
            }

            // The camera is restored once here, ahead of both outcomes of the vertex pass.
            if (prevCameraState != null) _graphicsProvider.SetCameraState(prevCameraState, 0);
            
            if (screenToScreenIsCompletelyInView2)
            {
                // An empty vertex list leaves the flag true, so an entity with no vertices counts
                // as in view when the box check failed.
                return true;
            }

            #endregion // By entity vertices

            return false;
        }

        /// <summary>
        /// computes the bounding box of the enclosing geometry of all the instances of all segments of this entity.
        /// </summary>
        /// <returns>a computed bounding box</returns>
        public virtual HPS.BoundingKit ComputeBoundingKit()
        {
            // the base entity has no geometry of its own, derived classes provide the actual bounding
            return new HPS.BoundingKit().Validate("(base) entity default");
        }

        /// <summary>
        /// computes the 2D extent of the top left and bottom right corners of all the instances of all the segments of this
        /// entity, within a certain world 3D to screen 2D coordinate space conversion setting.
        /// </summary>
        /// <returns>a 2D rectangle representing the 2D extents of this entity</returns>
        public virtual HPS.Rectangle ComputeExtent()
        {
            // An entity without geometry reports an all-zero rectangle rather than null.
            return new HPS.Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// for composite entities, for example set entities, this method returns all of the vertices of the entity in the current
        /// coordinate space
        /// </summary>
        /// <returns></returns>
        public virtual List<NVector> GetEntityVertices()
        {
            // Falls back to the eight corners of the bounding box, so callers always get eight
            // points from the base class.
            var entityVertices = new List<NVector>();
            ComputeBoundingKit().Validate("(base) GetEntityVertices").ShowVolume(out var ignore, out var cuboid);
            var pointArray = new HPS.Point[8];
            cuboid.Generate_Cuboid_Points(pointArray);
            entityVertices = pointArray.Select(pt => pt.GetNVector()).ToList();
            return entityVertices;
        }

        #endregion // Methods

        #region Construction

        /// <summary>
        /// initializes a new instance of the HOOPSGraphicsEntity class.
        /// </summary>
        /// <param name="graphicsProvider">the HOOPS visualize graphics provider.</param>
        public HOOPSGraphicsEntity(HOOPSGraphicsProvider graphicsProvider)
        {
            _graphicsProvider = graphicsProvider;

            Frame = new NTransform();
            // Opaque black by default; a set later takes only the alpha of this color for its
            // children.
            DisplayColor = Color.FromArgb(255, Color.Black);
            Visible = true;
            Highlighted = false;
            Selected = false;
            HitTestable = true;
            Overlay = false;
            ZDisplacement = 0;
            AlwaysOnTop = false;

            AlwaysOnTopDepthRangeNear = 0;
            AlwaysOnTopDepthRangeFar = 0;
            // -1 marks that no user index has been set.
            UserIndex = -1;

            lock (_serialNumLock)
            {
                // Pre-increments under the lock, so the first entity gets serial 1 and 0 is never
                // handed out.
                _serialNum = _nextSerialNum = _nextSerialNum + 1;
            }
        }
        #endregion // Construction

        #region Rendering

        /// <summary>
        /// Null until the first InnerUpdate, so the first update never counts as a tag change.
        /// </summary>
        private string _prevSegmentGroupTags;

        /// <summary>
        /// gets the Segment Group Tags (SGT) for this entity, which is a comma-separated list of strings.  when the SGT(s) change the
        /// styling of the entity will be regenerated
        /// </summary>
        /// <returns></returns>
        public virtual string GetSegmentGroupTags()
        {
            // The display color comes first, so a color change alone changes the tags and makes
            // InnerUpdate regenerate the segment.
            return DisplayColor.ToString() + GetSegmentGroupTagsWithoutDisplayColor();
        }

        /// <summary>
        /// gets the segment group keywords, with the exception of the display color segment, due to the display color changing frequently
        /// </summary>
        /// <returns>the segment group keywords</returns>
        protected string GetSegmentGroupTagsWithoutDisplayColor()
        {
            // The tags are joined with ", " in a fixed order (Overlay, ZDisplacement,
            // AlwaysOnTop), so the same settings always give the same string; with none set it is
            // empty.
            var segmentGroupName = "";

            if (Overlay)
            {
                if (segmentGroupName.Length > 0) segmentGroupName += ", ";
                segmentGroupName += "Overlay";
            }

            if (ZDisplacement != 0)
            {
                if (segmentGroupName.Length > 0) segmentGroupName += ", ";
                segmentGroupName += $"ZDisplacement={ZDisplacement}";
            }

            if (AlwaysOnTop)
            {
                if (segmentGroupName.Length > 0) segmentGroupName += ", ";
                segmentGroupName += "AlwaysOnTop";
            }
            return segmentGroupName;
        }

        /// <summary>
        /// this will be called by the graphic entity whenever detecting a generation of a new SGT
        /// WARNING: this is going to be called in the context of a rendering transaction & editing the scene without
        /// knowledge of the rendering transaction is fraught with potential application hang problems.
        /// </summary>
        /// <param name="seg">the new segment that is generated, most likely to contain graphics-derived specific styling
        /// but must not necessarily do so with regards to each derived class type</param>
        public virtual void InitNewSegment(HPS.SegmentKey seg)
        {
            // Runs inside a rendering transaction, so it only sets attributes on the given segment
            // and makes no other scene edits.
            var faceColor = DisplayColor.GetHPSColorRGBA();
            seg.GetMaterialMappingControl().SetFaceColor(faceColor);

            if (Overlay)
            {
                // Overlay keeps z values, so overlay items still hide one another while drawing on
                // top of the rest of the scene.
                seg.GetDrawingAttributeControl().SetOverlay(HPS.Drawing.Overlay.WithZValues);
            }

            if (ZDisplacement != 0)
            {
                seg.GetDrawingAttributeControl().SetGeneralDisplacement(ZDisplacement);
            }

            if (AlwaysOnTop)
            {
                // Depth range is applied only when AlwaysOnTop is set; both ends default to 0.
                seg.GetDrawingAttributeControl().SetDepthRange((float)AlwaysOnTopDepthRangeNear, (float)AlwaysOnTopDepthRangeFar);
            }
        }

        /// <summary>
        /// updates this graphics entity to be rendered with the latest data
        /// </summary>
        public virtual void Update()
        {
            // While the provider is inactive, nothing is touched, including the fallback kits
            // below.
            if (!_graphicsProvider.Active)
                return;

            // the client didn't specify any highlight options kits
            if (HighlightHOK == null)
                HighlightHOK = _graphicsProvider.HighlightHOK;
            if (SelectHOK == null)
                SelectHOK = _graphicsProvider.SelectHOK;
            if (HighlectHOK == null)
                HighlectHOK = _graphicsProvider.HighlectHOK;

            // Fallback kits are filled in before InnerUpdate, so derived updates can rely on them
            // not being null.
            InnerUpdate();
        }

        internal virtual void InnerUpdate()
        {
            var curSegmentGroupTags = GetSegmentGroupTags();
            // Comparing with the last tags decides whether the existing segment can still be used;
            // a change forces removal so the next push builds the segment with the new styling.
            if (_prevSegmentGroupTags != null && curSegmentGroupTags != _prevSegmentGroupTags)
            {
                // the segment group tags for this graphics entity changed - regenerate rendering segment since no mechanism for modifying currently
                InnerRemove(doCleanup: true);
            }
            // Stored even after a removal, so the next update compares against the current tags.
            _prevSegmentGroupTags = curSegmentGroupTags;
        }

        /// <summary>
        /// removes this graphics entity from the scene, without destruction, may be added back to the
        /// scene by calling Update()
        /// </summary>
        public void Remove()
        {
            if (!_graphicsProvider.Active)
                return;

            // Remove() always cleans up; only Remove(false) skips it, for teardown of the whole
            // scene.
            Remove(doCleanup: true);
        }

        /// <summary>
        /// removes this graphics entity from the scene, without destruction, may be added back to the
        /// scene by calling Update()
        /// </summary>
        /// <param name="doCleanup">only set to false in the event of closing the rendering window with the intention
        /// of disposing the entire scene</param>
        public void Remove(bool doCleanup)
        {
            InnerRemove(doCleanup);
        }

        internal virtual void InnerRemove(bool doCleanup)
        {
        }

        #endregion // Rendering

        #region Helpers

        protected virtual void PushToScene()
        {
        }

        protected void AddLiveKey(HPS.Key key)
        {
            // LiveKeys maps native instance ids back to entities and is shared by all entities of
            // the provider, so every access locks it.
            lock (_graphicsProvider.LiveKeys)
            {
                var id = key.GetInstanceIDSafe();
                // A zero id cannot be looked up, so such keys are neither registered nor removed.
                if (id == IntPtr.Zero)
                {
                    return;
                }
                // Assigning by index replaces any entity already registered under the same id
                // instead of throwing.
                _graphicsProvider.LiveKeys[id] = this;
            }
        }

        protected void RemoveLiveKey(HPS.Key key)
        {
            lock (_graphicsProvider.LiveKeys)
            {
                var id = key.GetInstanceIDSafe();
                if (id == IntPtr.Zero)
                {
                    return;
                }
                _graphicsProvider.LiveKeys.Remove(id);
            }
        }

        protected void RemoveLiveKeysForThisEntity()
        {
            lock (_graphicsProvider.LiveKeys)
            {
                // The matches are copied with ToList before removing, since a dictionary cannot
                // change while it is being enumerated.
                foreach (var idThisPair in _graphicsProvider.LiveKeys.Where(kvp => kvp.Value == this).ToList())
                {
                    _graphicsProvider.LiveKeys.Remove(idThisPair.Key);
                }
            }
        }
        #endregion // Helpers
    }
}
