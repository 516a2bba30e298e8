using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace GARSALIA.GraphicsPanes
{
    public interface IGraphicsPaneBase
    {
        /// <summary>
        /// Update graphics for the specified objects
        /// </summary>
        /// <param name="objs"></param>
        /// <param name="updateLevel">Specific to translators, see constants on GraphicsPaneUpdateLevels.  A value of GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED (999) represents Default.  This is usually construed as the user explicitly choosing to see results updates (but not construction history or simulation).</param>
        void UpdateGraphicsForObjects(IEnumerable<object> objs, int updateLevel = 999);

        /// <summary>
        /// Remove graphics for the specified objects
        /// </summary>
        /// <param name="objs"></param>
        void RemoveGraphicsForObjects(IEnumerable<object> objs);

        /// <summary>
        /// Remove and (optionally) update graphics for the specified objects
        /// </summary>
        /// <param name="objs"></param>
        void RemoveAndUpdateGraphicsForObjects(IEnumerable<object> objs);

        /// <summary>
        /// Removes all graphics in the pane
        /// </summary>
        void RemoveAllGraphics();

        /// <summary>
        /// Shuts down the graphics pane.  Returns a ManualResetEvent that should be in the Set state after shutdown is completed.
        /// </summary>
        ManualResetEvent Shutdown();

        /// <summary>
        /// To be called when the graphics should not respond to events
        /// </summary>
        void PauseGraphicalUpdates();

        /// <summary>
        /// To be called when the graphics should again respond to events (e.g., enabling update on a tabbed pane).
        /// </summary>
        void ResumeGraphicalUpdates();

        /// <summary>
        /// Doesn't return until any and all pending updates to the current pane are complete.
        /// </summary>
        void WaitForQueueToCatchUp();

        /// <summary>
        /// Measured in inches rather than pixels, so hit tolerance stays the same physical size
        /// whatever the display density.
        /// </summary>
        double SelectionProximityInInches { get; set; }
        /// <summary>
        /// pushCanvasSize defaults to false; pass true when the canvas dimensions themselves must
        /// be re-sent along with the redraw.
        /// </summary>
        void ForceHardRefresh(bool pushCanvasSize = false);

        /// <summary>
        /// The transform sets the frame the axis triad shows, separate from the camera.
        /// </summary>
        void SetAxisTriadFrame(NTransform triadTransform);
    }

    // Non-Generic IGraphicsPane Interface
    public interface IGraphicsPane : IGraphicsPaneBase
    {
        string GPUName { get; }

        object AttachPoint { get; }

        void SetObjectFilter(IEnumerable<object> obs);
        void AddToObjectFilter(IEnumerable<object> obs);
        void RemoveFromObjectFilter(IEnumerable<object> obs);
        HashSet<object> GetObjectFilter();
        bool DoesObjectPassFilter(object ob);

        object LoadSceneObjectFromFile(string file);

        void SaveGraphicalCADEntitiesAsSceneObjects();

        /// <summary>
        /// Nullable result, so callers must handle the case where no extent is computed;
        /// checkAtCameraState is optional.
        /// </summary>
        WindowRect? ComputeExtent(IEnumerable<object> obs, IEnumerable<Sphere> spheres, CameraState checkAtCameraState = null);

        // Additional public methods
        void DoMouseOverSelectionAtCurrentMousePos();
        void UpdateForColorTheme();

        // Units
        UnitsProfile GraphicsUnitsProfile { get; }

        // Features and interactions
        bool VisualEffectsEnabled { get; set; }
        bool EyeDomeLightingEnabled { get; set; }
        SelectionModeFeatures MouseOverSelectionModeFeatures { get; set; }
        SelectionModeFeatures MouseClickSelectionModeFeatures { get; set; }
        SelectionModeFeatures GeomSelectionModeFeatures { get; set; }
        bool ShowDiagnostics { get; set; }
        bool ShowAxisTriad { get; set; }
        WindowRect AxisTriadWindowRect { get; set; }
        bool ShowFPSMeter { get; set; }

        // Presentation
        Color BackgroundColor { get; set; }
        DisplayMode DisplayMode { get; set; }
        Color EdgeColor { get; set; }
        Color HighlightColor { get; set; }
        Color SelectColor { get; set; }
        /// <summary>
        /// Distinct from HighlightColor and SelectColor; the name is used as it stands.
        /// </summary>
        Color HighlectColor { get; set; }
        Color SelectionBoxOutlineColor { get; set; }
        Color SelectionBoxFillColor { get; set; }
        Color PMITextColor { get; set; }

        // Mouse interaction
        bool EnablePolySelect { get; set; }
        bool EnableBoxSelect { get; set; }
        bool EnableOrbitOperator { get; set; }
        bool EnableOperators { get; set; }

        /// <summary>
        /// Ends the polygon being drawn with the given method; CancelCurrentPolySelect drops it
        /// instead.
        /// </summary>
        void CompleteCurrentPolySelect(GraphicalSelectionMethod selMethod);
        void CancelCurrentPolySelect();

        // Translators
        IGraphicsTranslatorSet TranslatorSet { get; }

        void DumpDiagnosticFile(string filePath);

        /// <summary>
        /// Animates by default; relativeToFrame lets the preset be taken against a frame other than
        /// the default.
        /// </summary>
        void SetPresetView(PresetView pv, bool animate = true, NTransform relativeToFrame = null);

        void SetProjection(Projection proj);

        /// <summary>
        /// Computes a camera without applying it; every fit argument is optional, so a call with
        /// directions only is valid.
        /// </summary>
        CameraState GetAutoscaledCamera(NUnitVector viewDirection, NUnitVector upDirection,
            IEnumerable<object> obsToFit = null,
            IEnumerable<Sphere> spheresToFit = null,
            double? desiredPaddingInWindowUnits = null);

        CameraState GetCameraState();

        /// <summary>
        /// Zero transition time applies the camera at once; by default any running animation is
        /// stopped first.
        /// </summary>
        void SetCameraState(CameraState cs, double transitionTimeSecs = 0, double[] animationShape = null, bool stopInProgressAnimation = true);

        void StopCameraAnimation();

        void AutoScale(IEnumerable<object> obs = null, IEnumerable<Sphere> spheres = null, double? desiredPaddingInWindowUnits = null);

        void DoCalloutLeaderLineVisibilityCheck(IGraphicsCalloutLeaderLine lli, bool alwaysNotify);

        void LookAt(NVector pt, double cameraTransitionTimeSecs);

        /// <summary>
        /// scaleFactor 1 captures at window size; 2 would double both dimensions.
        /// </summary>
        Image CaptureGraphicsToImage(double scaleFactor = 1);

        void SetClippingPlanes(IEnumerable<Plane> clippingPlanes);

        /// <summary>
        /// Zero layout width and height are the defaults, leaving the layout size to the
        /// implementation.
        /// </summary>
        IEnumerable<NPoint> ConvertWorldToUILayout(IEnumerable<NVector> worldPts, double layoutWidth = 0, double layoutHeight = 0);

        IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<NVector> worldPts);
    }

    /// <summary>
    /// Translators receive levels from 0 to 100; 999 is outside that range on purpose so it can
    /// mean Default and never clash with a real level.
    /// </summary>
    public static class GraphicsPaneUpdateLevels
    {
        public const int UPDATELEVEL_MIN = 0;
        public const int UPDATELEVEL_MAX = 100;
        public const int UPDATELEVEL_NOT_SPECIFIED = 999;
    }
}
