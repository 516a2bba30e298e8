/*
 * Implements IGraphicsPane with no graphics behind it: every method is empty or returns a fixed
 * value, and the settable properties are auto-properties that only store what they are given.
 * Queries return null, an empty sequence or true, and AttachPoint, GraphicsUnitsProfile and
 * TranslatorSet always read null. Colours, flags and selection-mode features start at their type
 * defaults, while the diagnostics, triad and FPS flags start false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
	public class GraphicsPaneTestDouble : IGraphicsPane
	{
		public Object AttachPoint { get => null; }
		public void UpdateGraphicsForObjects(IEnumerable<Object> objs, Int32 updateLevel = 999) { }
		public void RemoveGraphicsForObjects(IEnumerable<Object> objs) {}
		public void RemoveAndUpdateGraphicsForObjects(IEnumerable<Object> objs) { }
		public void RemoveAllGraphics() { }
		/// <summary>
		/// Returns no event, so a caller that waits on the result has to check for null first.
		/// </summary>
		public ManualResetEvent Shutdown() { return null; }
		public void SetObjectFilter(IEnumerable<Object> obs) { }
		public void AddToObjectFilter(IEnumerable<Object> obs) { }
		public void RemoveFromObjectFilter(IEnumerable<Object> obs) { }
		/// <summary>
		/// Returns null while DoesObjectPassFilter always returns true, so the filter setters have
		/// no effect on filtering.
		/// </summary>
		public HashSet<Object> GetObjectFilter() { return null; }
		public Boolean DoesObjectPassFilter(Object ob) { return true; }
		public Object LoadSceneObjectFromFile(String file) { return null; }
		public void SaveGraphicalCADEntitiesAsSceneObjects() { }
		/// <summary>
		/// Returns null, like the camera, image and translator queries, so callers only ever take
		/// their no-result path.
		/// </summary>
		public WindowRect? ComputeExtent(IEnumerable<Object> obs, IEnumerable<Sphere> spheres, CameraState checkAtCameraState = null) { return null; }
		public void DoMouseOverSelectionAtCurrentMousePos() { }
		public void UpdateForColorTheme() { }
		public UnitsProfile GraphicsUnitsProfile { get => null; }
		/// <summary>
		/// Stays "unknown": the setter is private and nothing in this class calls it.
		/// </summary>
		public String GPUName { get; private set; } = "unknown";
		public Boolean VisualEffectsEnabled { get; set; }
		public Boolean EyeDomeLightingEnabled { get; set; }
		public SelectionModeFeatures MouseOverSelectionModeFeatures { get; set; }
		public SelectionModeFeatures MouseClickSelectionModeFeatures { get; set; }
		public SelectionModeFeatures GeomSelectionModeFeatures { get; set; }
		public Boolean ShowDiagnostics { get; set; } = false;
		public Boolean ShowAxisTriad { get; set; } = false;
		public WindowRect AxisTriadWindowRect { get; set; }
		public void SetAxisTriadFrame(NTransform newTriadTransform) { }
		public Boolean ShowFPSMeter { get; set; } = false;
		public Color BackgroundColor { get; set; }
		public DisplayMode DisplayMode { get; set; }
		public Color EdgeColor { get; set; }
		public Color HighlightColor { get; set; }
		public Color SelectColor { get; set; }
		public Color HighlectColor { get; set; }
		public Color SelectionBoxOutlineColor { get; set; }
		public Color SelectionBoxFillColor { get; set; }
		public Color PMITextColor { get; set; }
		public Boolean EnablePolySelect { get; set; }
		public Boolean EnableBoxSelect { get; set; }
		public Boolean EnableOrbitOperator { get; set; }
		public Boolean EnableOperators { get; set; }
		public void CompleteCurrentPolySelect(GraphicalSelectionMethod selMethod) { }
		public void CancelCurrentPolySelect() { }
		public IGraphicsTranslatorSet TranslatorSet { get => null; }
		public void DumpDiagnosticFile(String filePath) { }
		public void SetPresetView(PresetView pv, Boolean animate = true, NTransform relativeToFrame = null) { }
		public void SetProjection(Projection proj) { }
		/// <summary>
		/// GetAutoscaledCamera and GetCameraState return null while SetCameraState, AutoScale and
		/// LookAt discard their inputs, so camera changes cannot be read back.
		/// </summary>
		public CameraState GetAutoscaledCamera(NUnitVector viewDirection, NUnitVector upDirection, IEnumerable<Object> obsToFit = null, IEnumerable<Sphere> spheresToFit = null, Double? desiredPaddingInWindowUnits = null) { return null; }
		public CameraState GetCameraState() { return null; }
		public void SetCameraState(CameraState cs, Double transitionTimeSecs = 0.0, Double[] animationShape = null, Boolean stopInProgressAnimation = true) { }
		public void StopCameraAnimation() { }
		public void AutoScale(IEnumerable<Object> obs = null, IEnumerable<Sphere> spheres = null, Double? desiredPaddingInWindowUnits = null) { }
		public void DoCalloutLeaderLineVisibilityCheck(IGraphicsCalloutLeaderLine lli, Boolean alwaysNotify) { }
		public void LookAt(NVector pt, Double cameraTransitionTimeSecs) { }
		public Image CaptureGraphicsToImage(Double scaleFactor = 1.0) { return null; }
		public void SetClippingPlanes(IEnumerable<Plane> clippingPlanes) { }
		/// <summary>
		/// Returns an empty sequence rather than one entry per input point: three world points
		/// yield zero results.
		/// </summary>
		public IEnumerable<NPoint> ConvertWorldToUILayout(IEnumerable<NVector> worldPts, Double layoutWidth = 0, Double layoutHeight = 0) { return Enumerable.Empty<NPoint>(); }
		public IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<NVector> worldPts) { return Enumerable.Empty<WindowPos>(); }
		public void PauseGraphicalUpdates() { }
		public void ResumeGraphicalUpdates() { }
		public void ForceHardRefresh(Boolean pushCanvasSize = false) { }
		/// <summary>
		/// Returns at once; this class keeps no queue to wait for.
		/// </summary>
		public void WaitForQueueToCatchUp() { }
		/// <summary>
		/// Zero by default; the setter only stores the value.
		/// </summary>
		public Double SelectionProximityInInches { get; set; } = 0.0;
	}
}
