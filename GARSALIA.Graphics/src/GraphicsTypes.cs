/*
 * Declares the contract between a graphics host and a pluggable rendering back end: enums for
 * display, marker, view and input options, a factory that builds a provider from an untyped attach
 * point, a container and a lock object, and the provider interface the host drives. The container
 * interface is the callback side, receiving selection results with their rays, mouse and window
 * events, and camera-state requests. Scene content is created through the provider's Add methods
 * and handled through interfaces derived from IGraphicsEntity, each adding only its shape-specific
 * parameters. SelectionModeFeatures is a mutable bag of boolean flags with a copy constructor and
 * a compact text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.CAD;

namespace GARSALIA.Graphics
{
    /// <summary>
    /// Default numbering runs 0 to 8 column by column, Left first, then Center, then Right, so
    /// BottomCenter is 5; inserting or reordering members shifts the numbers for anything that
    /// stores or casts these values.
    /// </summary>
    public enum TextAlignmentType
    {
        TopLeft,
        CenterLeft,
        BottomLeft,
        TopCenter,
        Center,
        BottomCenter,
        TopRight,
        CenterRight,
        BottomRight
    }

    /// <summary>
    /// Chosen through IGraphicsText.SizeUnits.
    /// </summary>
    public enum TextSizeUnits
    {
        Points,
        Pixels,
        World
    }

    /// <summary>
    /// Chosen through IGraphicsMesh.Specular; Default is 0, so a zeroed field means Default rather
    /// than None.
    /// </summary>
    public enum SpecularType
    {
        Default,
        None,
        Low
    }

    /// <summary>
    /// Single points use this type, while IGraphicsPointCloud uses the separate
    /// CloudPointMarkerType, whose numbering differs (Plus is 1 here but 3 there), so values cannot
    /// be cast across by number.
    /// </summary>
    public enum PointMarkerType
    {
        DiamondWithPlus,
        Plus,
        HorizontalBar,
        SolidTriangleUp,
        SolidTriangleDown,
        Splat,
        X_Symbol,
        Point,
        Triangle,
        Square,
        Star,
        SolidCrossAndCircle
    }

    public enum CloudPointMarkerType
    {
        Dot,
        BigDot,
        Box,
        Plus
    }

    /// <summary>
    /// Same names and numbers as CloudPointSizeUnits, but a distinct type, so converting between
    /// the two needs an explicit cast or mapping.
    /// </summary>
    public enum PointSizeUnits
    {
        Pixels,
        World
    }

    public enum CloudPointSizeUnits
    {
        Pixels,
        World
    }

    /// <summary>
    /// Chosen through IGraphicsPointCloud.PerfMode.
    /// </summary>
    public enum CloudPerformanceMode
    {
        Static,
        Dynamic
    }

    /// <summary>
    /// Passed to IGraphicsProvider.SetPresetView; Top is the zero value.
    /// </summary>
    public enum PresetView
    {
        Top,
        Front,
        Right,
        Oblique,
        Bottom,
        Back,
        Left
    }

    public enum Projection
    {
        Ortho,
        Perspective
    }

    public enum SlotShape
    {
        Round,
        Square
    }

    /// <summary>
    /// Passed with each call to IGraphicsContainer.OnGraphicsEntityMouseOver.
    /// </summary>
    public enum MouseOverEventType
    {
        Enter,
        Loiter,
        Leave
    }

    /// <summary>
    /// Travels with the modifier keys and the untyped event arguments and location through
    /// HandleMouseEvent on the provider and OnGraphicsMouseEvent on the container.
    /// </summary>
    public enum MouseEventActionType
    {
        ButtonUp,
        ButtonDown,
        Move,
        Scroll,
        Enter,
        Leave
    }

    /// <summary>
    /// Each key owns one bit, so held keys combine with bitwise OR: Shift with Control is 0x03.
    /// Test membership with a mask or HasFlag; None is the empty set, and HasFlag(None) is true for
    /// every value.
    /// </summary>
    [Flags]
    public enum ModifierKeysType
    {
        None = 0x00,
        Shift = 0x01,
        Control = 0x02,
        Alt = 0x04
    }

    public enum DisplayMode
    {
        Wireframe,
        Technical,
        Pen,
        Artistic,
        ShadedWithEdges
    }

    /// <summary>
    /// Every provider is built from an attach point and a lock object typed only as object, so
    /// their expected runtime types are left to each implementation.
    /// </summary>
    public interface IGraphicsProviderFactory
    {
        IGraphicsProvider GetNewInstance(object attachPoint, IGraphicsContainer container, object updateLockObj);
    }

    /// <summary>
    /// Callback side of the pair: the provider's events arrive here as selection info with the ray
    /// used, window positions, world-space drag endpoints and camera requests. DisplayScaleFactor
    /// is read-only from the provider's point of view.
    /// </summary>
    public interface IGraphicsContainer
    {
        void OnGraphicsFilesDropped(IEnumerable<string> files);
        void OnGraphicsEntityMouseOver(SelectedEntityInfo selEntityInfo, MouseOverEventType mouseOverEventType, Ray selRay);
        void OnGraphicsEntityMouseSelect(SelectedEntityInfo selEntityInfo, GraphicalSelectionMethod selMethod, Ray selRay);
        /// <summary>
        /// Takes a list of selections, where the single-entity mouse callbacks take one
        /// SelectedEntityInfo.
        /// </summary>
        void OnGraphicsEntitiesGeomSelect(List<SelectedEntityInfo> selEntityInfoList, GraphicalSelectionMethod selMethod, Ray selRay);
        void OnPolySelectPointAdded(WindowPos ptLoc);
        void OnGraphicsEntityDrag(IGraphicsEntity gfx, NVector startPosWorld, NVector endPosWorld, Ray selRay);
        void OnGraphicsCalloutLeaderLineVisibilityToggle(object calloutObj, bool visible);
        /// <summary>
        /// The first four parameters and their defaults (0.0 seconds, null shape, stop true) match
        /// IGraphicsProvider.SetCameraState; queuedRequest is the one addition and defaults to
        /// false.
        /// </summary>
        void OnNewCameraStateRequestedByProvider(CameraState cs, double transitionTimeSecs = 0.0, double[] animationShape = null, bool stopInProgressAnimation = true, bool queuedRequest = false);
        void OnUpdateRequestedByProvider();
        void OnWindowSizeChanged(uint newWidth, uint newHeight);
        /// <summary>
        /// Same four parameters, in the same order, as IGraphicsProvider.HandleMouseEvent.
        /// </summary>
        void OnGraphicsMouseEvent(object eventArgs, ModifierKeysType modifierKeys, object eventLoc, MouseEventActionType eventAction);
        void OnGraphicsCameraChanged();
        bool IsKeyPressed(object key, bool exclusive);
        void OnForceHardRefresh();
        double DisplayScaleFactor { get; }
    }

    /// <summary>
    /// Created by IGraphicsProviderFactory. Visual effects and the units profile are passed to
    /// Init, and VisualEffectsEnabled is also settable afterwards. Entity creation goes through the
    /// Add methods, each returning a shape-specific interface.
    /// </summary>
    public interface IGraphicsProvider
    {
        string GPUName { get; }
        UnitsProfile GraphicsUnitsProfile { get; }
        bool VisualEffectsEnabled { get; set; }
        bool EyeDomeLightingEnabled { get; set; }
        /// <summary>
        /// Three independent flag sets, for mouse-over, mouse-click and geometric selection.
        /// </summary>
        SelectionModeFeatures MouseOverSelectionModeFeatures { get; set; }
        SelectionModeFeatures MouseClickSelectionModeFeatures { get; set; }
        SelectionModeFeatures GeomSelectionModeFeatures { get; set; }
        double SelectionProximityInInches { get; set; }
        bool ShowDiagnostics { get; set; }
        bool ShowAxisTriad { get; set; }
        WindowRect AxisTriadWindowRect { get; set; }
        NTransform AxisTriadFrame { get; set; }
        bool ShowFPSMeter { get; set; }
        System.Drawing.Color BackgroundColor { get; set; }
        DisplayMode DisplayMode { get; set; }
        System.Drawing.Color EdgeColor { get; set; }
        System.Drawing.Color HighlightColor { get; set; }
        System.Drawing.Color SelectColor { get; set; }
        System.Drawing.Color HighlectColor { get; set; }
        System.Drawing.Color SelectionBoxOutlineColor { get; set; }
        System.Drawing.Color SelectionBoxFillColor { get; set; }
        System.Drawing.Color PMITextColor { get; set; }
        bool EnablePolySelect { get; set; }
        bool EnableBoxSelect { get; set; }
        bool EnableOrbitOperator { get; set; }
        bool EnableOperators { get; set; }
        void CompleteCurrentPolySelect(GraphicalSelectionMethod selMethod);
        void CancelCurrentPolySelect();
        void Init (bool visualEffectsEnabled, GARSALIA.Core.UnitsProfile graphicsUnitsProfile);
        void Shutdown();
        void DumpDiagnosticFile(string file);
        /// <summary>
        /// Animates by default; relativeToFrame is optional and defaults to null.
        /// </summary>
        void SetPresetView(PresetView pv, bool animate = true, NTransform relativeToFrame = null);
        void SetProjection(Projection p);
        /// <summary>
        /// Entities, spheres and padding are all optional; padding is a nullable double, so leaving
        /// it null differs from passing 0.
        /// </summary>
        CameraState GetAutoscaledCamera(NUnitVector viewDirection, NUnitVector upDirection, IEnumerable<IGraphicsEntity> entitiesToFit = null, IEnumerable<Sphere> spheresToFit = null, double? desiredPaddingInWindowUnits = null);
        CameraState GetCameraState();
        /// <summary>
        /// Defaults give an immediate change (0.0 seconds) and stop any animation already running.
        /// </summary>
        void SetCameraState(CameraState cs, double transitionTimeSecs = 0.0, double[] animationShape = null, bool stopInProgressAnimation = true);
        void StopCameraAnimation();
        void Update();
        void AddFPSSample(double fpsSampleValue);
        void Autoscale(IEnumerable<IGraphicsEntity> entities = null, IEnumerable<Sphere> spheres = null, double? desiredPaddingInWindowUnits = null);
        void DoCalloutLeaderLineVisibilityCheck(IGraphicsCalloutLeaderLine lli, bool alwaysNotify);
        void LookAt(NVector pt, double cameraTransitionTimeSecs);
        /// <summary>
        /// Returns object, so callers must know the implementation's image type to cast it;
        /// scaleFactor defaults to 1.0.
        /// </summary>
        object CaptureGraphicsToImage(double scaleFactor = 1.0);
        void SetClippingPlanes(IList<Plane> clippingPlanes);
        void RemoveAll();
        IGraphicsCylinder AddCylinder();
        IGraphicsCircle AddCircle();
        IGraphicsEllipse AddEllipse();
        IGraphicsSphere AddSphere();
        IGraphicsParaboloid AddParaboloid();
        IGraphicsCone AddCone();
        IGraphicsPlane AddPlane();
        IGraphicsLine AddLine();
        IGraphicsPolyLine AddPolyLine();
        IGraphicsSlot AddSlot();
        IGraphicsPoint AddPoint();
        IGraphicsPointCloud AddPointCloud();
        IGraphicsMesh AddMesh();
        IGraphicsCADModel AddCADModel();
        IGraphicsFrame AddFrame();
        IGraphicsText AddText();
        IGraphicsTorus AddTorus();
        IGraphicsArc AddArc();
        IGraphicsCalloutLeaderLine AddCalloutLeaderLine();
        IGraphicsTexturedQuad AddTexturedQuad();
        IGraphicsPolyCylinder AddPolyCylinder();
        IGraphicsSceneObject AddSceneObject();
        IGraphicsSceneObject LoadSceneObjectFromFile(string file);
        /// <summary>
        /// Layout width and height default to 0 when omitted.
        /// </summary>
        IEnumerable<NPoint> ConvertWorldToUILayout(IEnumerable<NVector> worldPts, double layoutWidth = 0, double layoutHeight = 0);
        IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<NVector> worldPts);
        /// <summary>
        /// Returns a nullable WindowRect, so callers must check HasValue before using the extent.
        /// </summary>
        WindowRect? ComputeExtent(IEnumerable<IGraphicsEntity> gfxEntities, IEnumerable<Sphere> spheres, CameraState checkAtCameraState = null);
        void DoMouseOverSelectionAtCurrentMousePos();
        void UpdateForColorTheme();
        void UpdateForWindowSizeChanged(uint newWidth, uint newHeight);
        void HandleMouseEvent(object eventArgs, ModifierKeysType modifierKeys, object eventLoc, MouseEventActionType eventAction);
        void ForceHardRefresh();
        void SaveGraphicalCADEntitiesAsSceneObjects();
    }

    // includes objects for specifying the selection mode features of the GPU
    public class SelectionModeFeatures
    {
        /// <summary>
        /// Every flag is an auto-property, so a new instance starts with all ten false.
        /// </summary>
        public bool Enabled { get; set;}
        public bool PointSelection {get;set ;}
        public bool CloudSelectionReturnIndividualPoints {get;set;}
        public bool GeomExtract {get;set;} // try to get native data from the CAD model
        public bool GeomExtractSlotSearch {get;set;}
        public bool OnFaceSelectionExtractClosestEdgePoint {get;set;} // if we click on a face and have Extract enabled, should we also look for the closest edge?
        public bool SelectedPointAndNormalOnCADModelUseExactGeometry {get;set;} // if point selection selects a point on a CADModel, return a "exact" point and normal (worse performance)
        public bool OnlySelectDraggableEntities {get;set;} // ignore non-draggable entities when performing selections
        public bool MeshGetClosestVertex {get;set;} // get the closest vertex on a mesh as well as the closest point (only applicable if from GetClosestPoint)
        public bool IgnoreCADEdges {get;set;} // if we have a ray selection and it hits a CAD model, don't try to find the edge

        public SelectionModeFeatures()
        {
        }

        /// <summary>
        /// Copies all ten flags one by one, giving an independent instance that can be changed
        /// without touching rhs. A null rhs throws NullReferenceException on the first read. A new
        /// flag must be added here and to ToString, or it is silently dropped from copies and text.
        /// </summary>
        public SelectionModeFeatures(SelectionModeFeatures rhs)
        {
            Enabled = rhs.Enabled;
            PointSelection = rhs.PointSelection;
            CloudSelectionReturnIndividualPoints = rhs.CloudSelectionReturnIndividualPoints;
            GeomExtract = rhs.GeomExtract;
            GeomExtractSlotSearch = rhs.GeomExtractSlotSearch;
            OnFaceSelectionExtractClosestEdgePoint = rhs.OnFaceSelectionExtractClosestEdgePoint;
            SelectedPointAndNormalOnCADModelUseExactGeometry = rhs.SelectedPointAndNormalOnCADModelUseExactGeometry;
            OnlySelectDraggableEntities = rhs.OnlySelectDraggableEntities;
            MeshGetClosestVertex = rhs.MeshGetClosestVertex;
            IgnoreCADEdges = rhs.IgnoreCADEdges;
        }

        /// <summary>
        /// Writes the flags in declaration order, each as a two-letter code followed by 1 or 0.
        /// With only Enabled and GeomExtract set, the result is "EN=1, PT=0, CP=0, GE=1, SL=0,
        /// EP=0, EX=0, OD=0, MV=0, IE=0".
        /// </summary>
        public override string ToString()
        {
            return "EN=" + (Enabled ? 1 : 0).ToString() + ", PT=" + (PointSelection ? 1 : 0).ToString() + ", CP=" + (CloudSelectionReturnIndividualPoints ? 1 : 0).ToString() + ", GE=" + (GeomExtract ? 1 : 0).ToString() + ", SL=" + (GeomExtractSlotSearch ? 1 : 0).ToString() + ", EP=" + (OnFaceSelectionExtractClosestEdgePoint ? 1 : 0).ToString() + ", EX=" + (SelectedPointAndNormalOnCADModelUseExactGeometry ? 1 : 0).ToString() + ", OD=" + (OnlySelectDraggableEntities ? 1 : 0).ToString() + ", MV=" + (MeshGetClosestVertex ? 1 : 0).ToString() + ", IE=" + (IgnoreCADEdges ? 1 : 0).ToString();
        }
    }

    /// <summary>
    /// Base of every shape interface: placement via Frame, colour, visibility, selection state and
    /// caller-owned UserData and UserIndex. Update and Remove apply to any entity, whatever its
    /// shape.
    /// </summary>
    public interface IGraphicsEntity
    {
        NTransform Frame { get; set; }
        System.Drawing.Color DisplayColor { get; set; }
        object UserData { get; set; }
        int UserIndex { get; set; }
        GeometryBase ExtractedGeom { get; set; }
        bool Visible { get; set; }
        bool Highlighted { get; set; }
        bool Selected { get; set; }
        bool HitTestable { get; set; }
        bool Draggable { get; set; }
        bool Overlay { get; set; }
        int ZDisplacement { get; set; }
        bool AlwaysOnTop { get; set; }
        double AlwaysOnTopDepthRangeNear { get; set; }
        double AlwaysOnTopDepthRangeFar { get; set; }
        /// <summary>
        /// Padding is in window units for each axis; checkAtCameraState defaults to null.
        /// </summary>
        bool IsCompletelyInView(double horzPaddingWindowUnits, double vertPaddingWindowUnits, CameraState checkAtCameraState = null);
        void Update();
        void Remove();
    }

    /// <summary>
    /// Points are appended through Add in batches of NPoint. Colours can be set for the whole cloud
    /// from one list, or one colour can be applied to chosen points given as ulong indices,
    /// matching the ulong returned by GetPointCount.
    /// </summary>
    public interface IGraphicsPointCloud : IGraphicsEntity
    {
        CloudPointMarkerType PointMarker { get; set; }
        double PointSize { get; set; }
        CloudPointSizeUnits PointSizeUnits { get; set; }
        IList<Plane> ClippingPlanes { get; set; }
        CloudPerformanceMode PerfMode {get;set;}
        void Clear();
        void Add(IList<NPoint> pts);
        void SetPointColors(IList<System.Drawing.Color> colors);
        void SetPointColors(IList<ulong> pointIndices, System.Drawing.Color color);
        void RemovePointColors();
        ulong GetPointCount();
    }

    public interface IGraphicsPoint : IGraphicsEntity
    {
        PointMarkerType PointMarkerType { get; set; }
        double PointSize { get; set; }
        PointSizeUnits PointSizeUnits { get; set; }
    }

        public interface IGraphicsMesh : IGraphicsEntity
    {
        /// <summary>
        /// Geometry is set through a method taking an NMesh rather than through a property.
        /// </summary>
        void SetMesh(NMesh mesh);
        bool EnableLighting { get; set; }
        SpecularType Specular { get; set; }
        bool ShowEdges { get; set; }
    }

    /// <summary>
    /// Wraps a CADModel, with its own clipping-plane list separate from the provider-wide
    /// SetClippingPlanes.
    /// </summary>
    public interface IGraphicsCADModel : IGraphicsEntity
    {
        CADModel CADModel { get; set; }
        bool SuppressEdges { get; set; }
        bool OverrideColorRGB { get; set; }
        bool UseBackFaceColor { get; set; }
        System.Drawing.Color BackFaceColor { get; set; }
        IList<Plane> ClippingPlanes { get; set; }
        bool ShowPMI { get; set; }
    }

    /// <summary>
    /// Ties a graphics entity to a CADModelEntity through EntityInModel.
    /// </summary>
    public interface IGraphicsCADModelEntity : IGraphicsEntity
    {
        CADModelEntity EntityInModel { get; set; }
    }

    public interface IGraphicsPlane : IGraphicsEntity
    {
        List<NVector> BoundingPoints { get; set; }
        double Size { get; set; }
    }

    public interface IGraphicsSphere : IGraphicsEntity
    {
        double Radius { get; set; }
    }

    /// <summary>
    /// Shares ThetaStart, ThetaSpan and WallThickness with IGraphicsCone; the two differ only in K
    /// versus Angle.
    /// </summary>
    public interface IGraphicsParaboloid : IGraphicsEntity
    {
        double Length { get; set; }
        double K { get; set; }
        double ThetaStart { get; set; }
        double ThetaSpan { get; set; }
        double WallThickness { get; set; }
    }

    public interface IGraphicsCone : IGraphicsEntity
    {
        double Length { get; set; }
        double Angle { get; set; }
        double ThetaStart { get; set; }
        double ThetaSpan { get; set; }
        double WallThickness { get; set; }
    }

    public interface IGraphicsCylinder : IGraphicsEntity
    {
        double Length { get; set; }
        double Radius { get; set; }
    }

    /// <summary>
    /// Points, radii and colours are set as three separate lists.
    /// </summary>
    public interface IGraphicsPolyCylinder : IGraphicsEntity
    {
        IList<NVector> Points { get; set; }
        IList<double> Radii { get; set; }
        IList<System.Drawing.Color> Colors { get; set; }
        bool EnableLighting { get; set; }
    }

    /// <summary>
    /// Data is typed only as object, like the scene objects returned by LoadSceneObjectFromFile.
    /// </summary>
    public interface IGraphicsSceneObject : IGraphicsEntity
    {
        object Data { get; set; }
        bool OverrideColorRGB { get; set; }
    }

    public interface IGraphicsCircle : IGraphicsEntity
    {
        double Radius { get; set; }
    }

    public interface IGraphicsEllipse : IGraphicsEntity
    {
        double MajorAxis { get; set; }
        double MinorAxis { get; set; }
    }

    /// <summary>
    /// A frame entity: Active and Size are its own, while the inherited Frame property still sets
    /// its placement.
    /// </summary>
    public interface IGraphicsFrame : IGraphicsEntity
    {
        bool Active { get; set; }
        double Size { get; set; }
    }

    public interface IGraphicsLine : IGraphicsEntity
    {
        double Length { get; set; }
        bool DrawArrowAtStart { get; set; }
        bool DrawArrowAtEnd { get; set; }
        double LineThicknessInPixels { get; set; }
    }

    public interface IGraphicsPolyLine : IGraphicsEntity
    {
        IList<NVector> Points { get; set; }
    }
    /// <summary>
    /// Shape chooses Round or Square ends from SlotShape.
    /// </summary>
    public interface IGraphicsSlot : IGraphicsEntity
    {
        SlotShape Shape { get; set; }
        double Length { get; set; }
        double Width { get; set; }
    }

    /// <summary>
    /// Size is read in the units chosen by SizeUnits; BackgroundColor belongs to this text and is
    /// separate from the provider's BackgroundColor.
    /// </summary>
    public interface IGraphicsText : IGraphicsEntity
    {
        string Text { get; set; }
        string Font { get; set; }
        double Size { get; set; }
        TextSizeUnits SizeUnits { get; set; }
        TextAlignmentType Alignment { get; set; }
        bool Background { get; set; }
        System.Drawing.Color BackgroundColor { get; set; }
    }

    public interface IGraphicsTorus : IGraphicsEntity
    {
        double MajorRadius { get; set; }
        double MinorRadius { get; set; }
    }

    public interface IGraphicsArc : IGraphicsEntity
    {
        double Radius { get; set; }
        double AngleStart { get; set; }
        double AngleEnd { get; set; }
        bool DrawArrows { get; set; }
    }

    /// <summary>
    /// Anchored at a window position. The provider's DoCalloutLeaderLineVisibilityCheck takes one
    /// of these, while the container's visibility callback receives the callout only as object.
    /// </summary>
    public interface IGraphicsCalloutLeaderLine : IGraphicsEntity
    {
        WindowPos WindowAttachPoint { get; set; }
    }

    public interface IGraphicsTexturedQuad : IGraphicsEntity
    {
        double SizeInWorld { get; set; }
        string TexturePath { get; set; }
    }

    /// <summary>
    /// Two hooks for application startup and shutdown, kept separate from the per-provider Init and
    /// Shutdown.
    /// </summary>
    public interface IGraphicsProviderController
    {
        void OnAppStartup();
        void OnAppShutdown();
    }
}
