using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Graphics
{
  /// <summary>
  /// Provider that draws nothing: setters store values, actions do nothing, and each Add method
  /// returns a new entity that the provider does not track.
  /// </summary>
  internal class GraphicsProviderTestDouble : IGraphicsProvider
  {
    /// <summary>
    /// Fixed placeholder name since no GPU is queried.
    /// </summary>
    public string GPUName { get; private set; } = "unknown";
    private object _attachPoint;
    private IGraphicsContainer _container;

    /// <summary>
    /// updateLockObj is accepted to match the factory signature but is not kept.
    /// </summary>
    public GraphicsProviderTestDouble(object attachPoint, IGraphicsContainer container, object updateLockObj)
    {
      this._attachPoint = attachPoint;
      this._container = container;
    }

    /// <summary>
    /// Getter-only with no initialiser, so it is always null here; Init does not set it.
    /// </summary>
    public UnitsProfile GraphicsUnitsProfile { get; }
    public bool VisualEffectsEnabled { get; set; }
    public bool EyeDomeLightingEnabled { get; set; }
    public SelectionModeFeatures MouseOverSelectionModeFeatures { get; set; }
    public SelectionModeFeatures MouseClickSelectionModeFeatures { get; set; }
    public SelectionModeFeatures GeomSelectionModeFeatures { get; set; }
    public double SelectionProximityInInches { get; set; }
    public bool ShowDiagnostics { get; set; }
    public bool ShowAxisTriad { get; set; }
    //uses windowing units values
    public WindowRect AxisTriadWindowRect { get; set; }
    public NTransform AxisTriadFrame { get; set; }
    public bool ShowFPSMeter { get; set; }
    public Color BackgroundColor { get; set; }
    public DisplayMode DisplayMode { get; set; }
    public Color EdgeColor { get; set; }
    public Color HighlightColor { get; set; }
    public Color SelectColor { get; set; }
    public Color HighlectColor { get; set; }
    public Color SelectionBoxOutlineColor { get; set; }
    public Color SelectionBoxFillColor { get; set; }
    public Color PMITextColor { get; set; }
    public bool EnablePolySelect { get; set; }
    public bool EnableBoxSelect { get; set; }
    public bool EnableOrbitOperator { get; set; }
    public bool EnableOperators { get; set; }

    public void CompleteCurrentPolySelect(GraphicalSelectionMethod selMethod)
    {

    }
    public void CancelCurrentPolySelect()
    {

    }

    /// <summary>
    /// Ignores both arguments, so VisualEffectsEnabled keeps whatever was set through its property.
    /// </summary>
    public void Init(bool visualEffectsEnabled, UnitsProfile graphicsUnitsProfile)
    {

    }
    public void Shutdown()
    {
    }
    public void DumpDiagnosticFile(string file)
    {
    }

    public void SetPresetView(PresetView pv, bool animate = true, NTransform relativeToFrame = null)
    {
    }
    public void SetProjection(Projection p)
    {
    }
    /// <summary>
    /// Returns a fresh default camera on every call, so changes made with SetCameraState are never
    /// read back.
    /// </summary>
    public CameraState GetCameraState()
    {
      return new CameraState();
    }
    /// <summary>
    /// Ignores all inputs and returns the default camera.
    /// </summary>
    public CameraState GetAutoscaledCamera(NUnitVector viewDirection, NUnitVector upDirection,
      IEnumerable<IGraphicsEntity> entitiesToFit = null, IEnumerable<Sphere> spheresToFit = null, double? desiredPaddingInWindowUnits = null)
    {
      return new CameraState();
    }
    public void SetCameraState(CameraState cs, double transitionTimeSecs = 0, double[] animationShape = null, bool stopInProgressAnimation = true)
    {
    }
    public void StopCameraAnimation()
    {
    }

    public void Update()  { }

    public void AddFPSSample(double fpsSampleValue){}

    public void Autoscale(IEnumerable<IGraphicsEntity> entities = null, IEnumerable<Sphere> spheres = null,
      double? desiredPaddingInWindowUnits = null)
    { }
    public void DoCalloutLeaderLineVisibilityCheck(IGraphicsCalloutLeaderLine lli, bool alwaysNotify)
    { }

    public void LookAt(NVector pt, double cameraTransitionTimeSecs)
    { }

    public object CaptureGraphicsToImage(double scaleFactor = 1)
    {
      return null;
    }

    public void SetClippingPlanes(IList<Plane> clippingPlanes)
    { }

    /// <summary>
    /// Nothing to remove, because added entities are never tracked.
    /// </summary>
    public void RemoveAll()
    {}

    /// <summary>
    /// Adds a new Cylinder entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized cylinder entity</returns>
    public IGraphicsCylinder AddCylinder() { return new GraphicsCylinderTestDouble();  }

    /// <summary>
    /// Adds a new Circle entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized circle entity</returns>
    public IGraphicsCircle AddCircle() { return new GraphicsCircleTestDouble(); }

    /// <summary>
    /// Adds a new Ellipse entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized ellipse entity</returns>
    public IGraphicsEllipse AddEllipse() { return new GraphicsEllipseTestDouble(); }

    /// <summary>
    /// Adds a new Sphere entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized sphere entity</returns>
    public IGraphicsSphere AddSphere() { return new GraphicsSphereTestDouble(); }

    /// <summary>
    /// Adds a new Paraboloid entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized paraboloid entity</returns>
    public IGraphicsParaboloid AddParaboloid() { return new GraphicsParaboloidTestDouble(); }

    /// <summary>
    /// Adds a new Cone entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized cone entity</returns>
    public IGraphicsCone AddCone() { return new GraphicsConeTestDouble(); }
    /// <summary>
    /// Adds a new Plane entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized plane entity</returns>
    public IGraphicsPlane AddPlane() { return new GraphicsPlaneTestDouble(); }
    /// <summary>
    /// Adds a new Line entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized line entity</returns>
    public IGraphicsLine AddLine() { return new GraphicsLineTestDouble(); }
    /// <summary>
    /// Adds a new PolyLine entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized polyline entity</returns>
    public IGraphicsPolyLine AddPolyLine() { return new GraphicsPolyLineTestDouble(); }
    /// <summary>
    /// Adds a new Slot entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized slot entity</returns>
    public IGraphicsSlot AddSlot() { return new GraphicsSlotTestDouble(); }

    /// <summary>
    /// Adds a new Point entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized point entity</returns>
    public IGraphicsPoint AddPoint() { return new GraphicsPointTestDouble(); }

    /// <summary>
    /// Adds a new Point Cloud entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized point cloud entity</returns>
    public IGraphicsPointCloud AddPointCloud() { return new GraphicsPointCloudTestDouble(); }
    /// <summary>
    /// Adds a new Mesh entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized mesh entity</returns>
    public IGraphicsMesh AddMesh() { return new GraphicsMeshTestDouble(); }
    /// <summary>
    /// Adds a new CADModel entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized cad model entity</returns>
    public IGraphicsCADModel AddCADModel() { return new GraphicsCADModelTestDouble(); }
    /// <summary>
    /// Adds a new Frame entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized frame entity</returns>
    public IGraphicsFrame AddFrame() { return new GraphicsFrameTestDouble(); }
    /// <summary>
    /// Adds a new Text entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized text entity</returns>
    public IGraphicsText AddText() { return new GraphicsTextTestDouble(); }
    /// <summary>
    /// Adds a new Torus entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized torus entity</returns>
    public IGraphicsTorus AddTorus() { return new GraphicsTorusTestDouble(); }
    /// <summary>
    /// Adds a new Arc entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized arc entity</returns>
    public IGraphicsArc AddArc() { return new GraphicsArcTestDouble(); }
    /// <summary>
    /// Adds a new Callout Leader Line entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized callout leader line  entity</returns>
    public IGraphicsCalloutLeaderLine AddCalloutLeaderLine() { return new GraphicsCalloutLeaderLineTestDouble(); }
    /// <summary>
    /// Adds a new Logo Texture entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized logo texture entity</returns>
    public IGraphicsTexturedQuad AddTexturedQuad() { return new GraphicsTexturedQuadTestDouble(); }

    /// <summary>
    /// Adds a new Poly Cylinder entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized polycylinder entity</returns>
    public IGraphicsPolyCylinder AddPolyCylinder() { return new GraphicsPolyCylinderTestDouble(); }

    /// <summary>
    /// Adds a new SceneObject entity to the graphic scene setup.
    /// </summary>
    /// <returns>A readonly copy of the initialized SceneObject entity</returns>
    public IGraphicsSceneObject AddSceneObject()
    {
      // Each call gives a new independent instance; nothing is registered with the provider.
      return new GraphicsSceneObjectTestDouble();
    }

    /// <summary>
    /// Adds a new SceneObject entity to the graphic scene setup by using a saved scene object protobuf file.
    /// </summary>
    /// <returns>A readonly copy of the initialized SceneObject entity</returns>
    public IGraphicsSceneObject LoadSceneObjectFromFile(string file)
    {
      // The file is never opened, so a missing or bad path still yields an empty scene object.
      return new GraphicsSceneObjectTestDouble();
    }

    /// <summary>
    /// Converts the given points from the 3D world area to 2D points in the UI layout
    /// The UI layout is the coordinate system that the parent of the graphics control
    /// implements and is used to place the control itself using the WPF layout system.
    /// it is measured in units like inches, independent of pixels.
    /// The size of the UI layout in width * height is passed into the function.
    /// </summary>
    /// <param name="worldPts">points in world coordinates to convert</param>
    /// <param name="layoutWidth">Width of layout in inches</param>
    /// <param name="layoutHeight">Height of layout in inches</param>
    public IEnumerable<NPoint> ConvertWorldToUILayout(IEnumerable<NVector> worldPts, double layoutWidth = 0, double layoutHeight = 0)
    {
      // Null or empty input yields an empty sequence instead of null, so callers can always
      // enumerate the result.
      if (worldPts == null || !worldPts.Any())
        return Enumerable.Empty<NPoint>();

      // Passes coordinates straight through with no projection, so output equals input; the layout
      // size arguments are ignored. The Select is deferred and runs on each enumeration.
      return worldPts.Select(p =>
      {
        return new NPoint(p.x, p.y, p.z);
      });
    }

    /// <summary>
    /// Converts the given points in world space to points in windowing space.
    /// </summary>
    /// <param name="worldPts">Points to convert</param>
    /// <returns>Points in windowing units</returns>
    public IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<NVector> worldPts)
    {
      if (worldPts == null || !worldPts.Any())
        return Enumerable.Empty<WindowPos>();

      // Identity mapping that drops z: world (3.5, -2, 7) becomes window (3.5, -2). The double to
      // float cast loses precision for large or very fine values.
      return worldPts.Select(p =>
      {
        return new WindowPos()
        {
          x = (float) p.x,
          y = (float) p.y,
        };
      });
    }

    /// <summary>
    /// Computes the extent of a given list of graphic entities and spheres in windowing units.
    /// </summary>
    /// <param name="gfxEntities">graphic entities to compute extents for</param>
    /// <param name="spheres">spheres to compute extents for</param>
    /// <param name="checkAtCameraState">If not null, then compute extents as seen from given camera state
    /// instead of the current camera state</param>
    /// <returns>Extent in windowing units</returns>
    public WindowRect? ComputeExtent(IEnumerable<IGraphicsEntity> gfxEntities, IEnumerable<Sphere> spheres, CameraState checkAtCameraState = null)
    {
      // Always null, meaning no extent, so callers must handle the null case.
      return null;
    }

    /// <summary>
    /// Performs mouseover select at the current mouse loc, if allowed
    /// and raises the mouseover events.
    /// </summary>
    public void DoMouseOverSelectionAtCurrentMousePos() { }

    /// <summary>
    /// Updates graphic elements to use theme colors.
    /// </summary>
    public void UpdateForColorTheme() { }

    /// <summary>
    /// Updates relevant graphics elements based on WPF control resize.
    /// </summary>
    public void UpdateForWindowSizeChanged(uint newWidth, uint newHeight) { }

    /// <summary>
    /// Handles a mouse event passed in from the WPF UI.
    /// </summary>
    public void HandleMouseEvent(object eventArgs, ModifierKeysType modifierKeys, object eventLoc, MouseEventActionType eventAction) { }

    /// <summary>
    /// Forces scene to be completely redrawn. Caches are purged,etc.
    /// </summary>
    public void ForceHardRefresh() { }

    /// <summary>
    /// Convert all graphical CADModel instances  to SceneObjectInstances at the same frame as the
    /// graphical CAD Model entities. This allows saving them into a protobuf file for easy
    /// reload and better performance.
    /// </summary>

    public void SaveGraphicalCADEntitiesAsSceneObjects() { }
  }
}
