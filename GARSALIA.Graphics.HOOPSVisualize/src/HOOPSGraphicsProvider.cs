/*
 * Hosts a HOOPS Visualize canvas inside a WPF Decorator and presents it to the application as an
 * IGraphicsProvider. The constructor only stores references and creates empty registries. Init
 * then creates the control on the UI thread and builds the operators, model, light, highlight
 * styles and default settings, and Shutdown tears all of it down once. Between those calls the
 * public setters push state into HOOPS segments, and Update refreshes the cached camera, bounds
 * and handedness that many getters read. Mouse events travel from the control through OnMouseEvent
 * to the container, and back through HandleMouseEvent to the operators in list order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using Exception = System.Exception;
using Point = HPS.Point;
using Rectangle = HPS.Rectangle;
using Stream = HPS.Stream;

namespace GARSALIA.Graphics.HOOPSVisualize
{
	/// <summary>
	/// Reaches every HOOPS object through a chain of properties: Canvas from the WPF control, then
	/// WindowKey, Layout, View, ViewKey, Model and ModelKey. Each is resolved again on every access
	/// rather than stored, so a missing link shows up as null further down the chain. The Add
	/// methods hand this instance to each entity wrapper they create.
	/// </summary>
	internal class HOOPSGraphicsProvider : IGraphicsProvider
    {
		#region graphics container stuff
		/// <summary>
		/// Returns the container given to the constructor; Shutdown sets the field to null, so this
		/// returns null afterwards.
		/// </summary>
		public IGraphicsContainer GetContainer() => _container;
		#endregion

		#region HOOPS canvas stuff

		/// <summary>
		/// The WPF element whose Child becomes the HOOPS control in Init and is cleared in
		/// Shutdown. Its Dispatcher decides whether UI-bound work runs inline or is marshalled to
		/// the UI thread.
		/// </summary>
		private System.Windows.Controls.Decorator _attachPoint;

		/// <summary>
		/// Receives camera, mouse, file-drop, window-size, leader-line visibility and
		/// update-request notifications from this provider; set to null by Shutdown.
		/// </summary>
		private IGraphicsContainer _container;

		/// <summary>
		/// Shared by all instances and advanced with Interlocked.Increment in Init. Starting at -1
		/// makes the first provider's instance ID 0, which ID formats as "gPro-0".
		/// </summary>
		private static int _nextProviderInstanceID = -1;

		/// <summary>
		/// Counts providers that have run Init but not Shutdown; Init increments it and Shutdown
		/// decrements it, both atomically, and the value is only logged.
		/// </summary>
		private static int _numActiveProviders = 0;

		/// <summary>
		/// Set in Init when the upper-cased GPU name contains "INTEL"; UpdateForDisplayMode then
		/// forces bloom off unless a bloom dev flag overrides it.
		/// </summary>
		public bool IsIntegratedGfx { get; private set; }

		/// <summary>
		/// True only when the OS reports platform Win32NT with version 6.1.
		/// </summary>
		public bool IsWin7 { get; private set; }

		/// <summary>
		/// Cached camera, filled lazily by LastCameraState and refreshed by SetCameraState,
		/// Autoscale and Update. It is stored as a copy and handed out as a copy, so callers cannot
		/// change the cache.
		/// </summary>
		private CameraKit _lastCameraState;

		/// <summary>
		/// Cached scene bounds, point clouds included; filled lazily by LastSceneBounds and
		/// refreshed by Update.
		/// </summary>
		private BoundingKit _lastSceneBounds;

		/// <summary>
		/// Cached world handedness; null until LastHandedness or Update first reads it from the
		/// view.
		/// </summary>
		private Drawing.Handedness? _lastHandedness;

		// 0 for false, 1 for true
		private int _active;

		/// <summary>
		/// Assigned once in Init from the shared counter; until then it keeps the default 0.
		/// </summary>
		private int _providerInstanceID;

		/// <summary>
		/// Control that owns the HOOPS canvas; created inside Init on the UI thread and disposed in
		/// Shutdown.
		/// </summary>
		private SprocketsWPFControl _vizCtrl;

		/// <summary>
		/// Creates no HOOPS objects, so members that go through Canvas, WindowKey or ViewKey need
		/// Init to have run. The attach point must be a WPF Decorator, or the cast below throws
		/// InvalidCastException. The update lock object is passed unchanged to the control that
		/// Init creates.
		/// </summary>
		public HOOPSGraphicsProvider(object attachPoint, IGraphicsContainer container, object updateLockObj)
		{
			_updateLockObj = updateLockObj;
			// Active is set here so that Init gets past its own Active guard.
			Active = true;
			_attachPoint = (System.Windows.Controls.Decorator) attachPoint;
			_container = container;
			// The registries are public and keyed by native handle or by entity. Code here locks
			// on the LiveKeys, LivePoints and LivePointHandles dictionary objects themselves while
			// iterating them, so other code touching them should lock on the same objects.
			LiveKeys = new Dictionary<IntPtr, HOOPSGraphicsEntity>();
			LivePoints = new Dictionary<IntPtr, object>();
			LivePointHandles = new Dictionary<IntPtr, List<HOOPSGraphicsPointHandle>>();
			LiveSets = new Dictionary<HOOPSGraphicsEntity, HOOPSGraphicsEntity>();
			SegMgr = new HOOPSSegmentMgr(this);
			_fpsMeter = new FPSMeter(this);
			ModelLock = new object();
		}

		public UnitsProfile GraphicsUnitsProfile { get; private set; }

		/// <summary>
		/// Returns null while inactive. On the first call it reads the camera from ViewKey and
		/// caches a copy, and each call returns a fresh CameraKit built from that cache.
		/// </summary>
		public CameraKit LastCameraState
		{
			get
			{
				if (!Active)
				{
					return null;
				}

				var camKit = _lastCameraState;
				if (camKit == null)
				{
					ViewKey.ShowCamera(out camKit);
					_lastCameraState = new CameraKit(camKit);
				}

				return new CameraKit(camKit);
			}
		}

		/// <summary>
		/// Hover-picking defaults with every feature off, Enabled included.
		/// </summary>
		private static readonly SelectionModeFeatures DefaultMouseOverSelectionModeFeatures =
			new SelectionModeFeatures
			{
				Enabled = false,
				PointSelection = false,
				CloudSelectionReturnIndividualPoints = false,
				GeomExtract = false,
				GeomExtractSlotSearch = false,
				OnFaceSelectionExtractClosestEdgePoint = false,
				SelectedPointAndNormalOnCADModelUseExactGeometry = false,
				OnlySelectDraggableEntities = false,
				MeshGetClosestVertex = false,
				IgnoreCADEdges = false
			};

		/// <summary>
		/// Click-picking defaults; they differ from hover by enabling selection, point selection
		/// and individual point results for point clouds.
		/// </summary>
		private static readonly SelectionModeFeatures DefaultMouseClickSelectionModeFeatures =
			new SelectionModeFeatures
			{
				Enabled = true,
				PointSelection = true,
				CloudSelectionReturnIndividualPoints = true,
				GeomExtract = false,
				GeomExtractSlotSearch = false,
				OnFaceSelectionExtractClosestEdgePoint = false,
				SelectedPointAndNormalOnCADModelUseExactGeometry = false,
				OnlySelectDraggableEntities = false,
				MeshGetClosestVertex = false,
				IgnoreCADEdges = false
			};

		/// <summary>
		/// Geometry-selection defaults; the same as click picking except that point-cloud picks do
		/// not return individual points.
		/// </summary>
		private static readonly SelectionModeFeatures DefaultGeomSelectionModeFeatures = new SelectionModeFeatures
		{
			Enabled = true,
			PointSelection = true,
			CloudSelectionReturnIndividualPoints = false,
			GeomExtract = false,
			GeomExtractSlotSearch = false,
			OnFaceSelectionExtractClosestEdgePoint = false,
			SelectedPointAndNormalOnCADModelUseExactGeometry = false,
			OnlySelectDraggableEntities = false,
			MeshGetClosestVertex = false,
			IgnoreCADEdges = false
		};

		/// <summary>
		/// The features object is copied on every read and every write, so the caller and this
		/// provider never share an instance. Editing a returned object changes nothing until it is
		/// assigned back.
		/// </summary>
		private SelectionModeFeatures _mouseOverSelectionModeFeatures =
			new SelectionModeFeatures(DefaultMouseOverSelectionModeFeatures);

		public SelectionModeFeatures MouseOverSelectionModeFeatures
		{
			get => new SelectionModeFeatures(_mouseOverSelectionModeFeatures);
			set => _mouseOverSelectionModeFeatures = new SelectionModeFeatures(value);
		}

		private SelectionModeFeatures _mouseClickSelectionModeFeatures =
			new SelectionModeFeatures(DefaultMouseClickSelectionModeFeatures);

		public SelectionModeFeatures MouseClickSelectionModeFeatures
		{
			get => new SelectionModeFeatures(_mouseClickSelectionModeFeatures);
			set => _mouseClickSelectionModeFeatures = new SelectionModeFeatures(value);
		}

		private SelectionModeFeatures _geomSelectionModeFeatures =
			new SelectionModeFeatures(DefaultGeomSelectionModeFeatures);

		public SelectionModeFeatures GeomSelectionModeFeatures
		{
			get => new SelectionModeFeatures(_geomSelectionModeFeatures);
			set => _geomSelectionModeFeatures = new SelectionModeFeatures(value);
		}

		/// <summary>
		/// Builds the scene bounds in two steps. Each point cloud is first marked as excluded from
		/// bounding, so the model's ShowBounding leaves it out. Then each cloud's own bounding is
		/// computed, merged into the model cuboid, and its exclusion cleared. The exclusion is set
		/// while the LivePoints lock is held, but the merging loop runs on the snapshot list after
		/// the lock is released.
		/// </summary>
		private BoundingKit ComputeSceneBoundingKit()
		{
			BoundingKit bk = null;

			List<HOOPSGraphicsPointCloud> pcks = new List<HOOPSGraphicsPointCloud>();
			lock (LivePoints)
			{
				foreach (var kvp in LivePoints)
				{
					if (kvp.Value is HOOPSGraphicsPointCloud pck)
					{
						pcks.Add(pck);
						pck.SetBoundingExclusion(true);
					}
				}
			}

			// Model bounding read while every live point cloud is still excluded.
			ModelKey.ShowBounding(out bk);
			var modelBK = bk;
			// takes point clouds into account by computing their bounding (expensive),
			// then merging it into the model bounding
			foreach (var pck in pcks)
			{
				var pckBK = pck.ComputeBoundingKit();
				// Only the cuboid part of each bounding takes part in the merge; SetVolume then
				// replaces the model volume with the merged cuboid, and the sphere parts go to the
				// discards.
				modelBK.ShowVolume(out _, out var modelCuboid);
				pckBK.ShowVolume(out _, out var pckCuboid);
				modelCuboid.Merge(pckCuboid);
				modelBK.SetVolume(modelCuboid);

				pck.SetBoundingExclusion(false);
			}

			bk = modelBK;

			return bk;
		}
		#region mouse stuff
		/// <summary>
		/// Hover operator, kept in a field so callers can reach it. Init also registers it in the
		/// operator list and gives it every rectangle and drag operator through
		/// AddOverrideOperator.
		/// </summary>
		private MouseOverOperator _mouseOverOperator;

		public MouseOverOperator MouseOverOperator => _mouseOverOperator;

		/// <summary>
		/// Polygon-select operator, held separately so that CompleteCurrentPolySelect and
		/// CancelCurrentPolySelect can reach it.
		/// </summary>
		private SelectPolyOperator _selectPolyOperator;

		private DragEntityOperator _dragEntityOperator;

		public DragEntityOperator DragEntityOperator => _dragEntityOperator;

		/// <summary>
		/// Operators in the order that HandleMouseEvent calls them; Init fixes that order. It stays
		/// null until Init, so the setters that loop over it need Init to have run.
		/// </summary>
		private List<CustomOperatorBase> _operators;
		#endregion

		/// <summary>
		/// Same lazy caching and copying as LastCameraState, using ComputeSceneBoundingKit for the
		/// first value.
		/// </summary>
		public BoundingKit LastSceneBounds
		{
			get
			{
				if (!Active)
				{
					return null;
				}

				var bk = _lastSceneBounds;
				if (bk == null)
				{
					bk = ComputeSceneBoundingKit();
					_lastSceneBounds = new BoundingKit(bk);
				}

				return new BoundingKit(bk);
			}
		}

		/// <summary>
		/// While inactive it returns the cached value, or the enum default when nothing was cached.
		/// While active it reads the world handedness from the view's drawing attributes on first
		/// use, and that value stands until Update reads it again.
		/// </summary>
		public Drawing.Handedness LastHandedness
		{
			get
			{
				if (!Active)
				{
					return _lastHandedness ?? default;
				}

				if (_lastHandedness == null)
				{
					var vdac = ViewKey.GetDrawingAttributeControl();
					vdac.ShowWorldHandedness(out var hand);
					_lastHandedness = hand;
				}

				return _lastHandedness.GetValueOrDefault();
			}
		}

		/// <summary>
		/// Read and written through Interlocked, so threads see a consistent flag. Shutdown sets it
		/// to 0 after removing entities, and a separate flag lets only one Shutdown call proceed.
		/// </summary>
		public bool Active
		{
			// CompareExchange with equal comparand and replacement never changes the field and
			// returns its current value, so this is an atomic read.
			get => Interlocked.CompareExchange(ref _active, 0, 0) == 1;
			protected set => Interlocked.Exchange(ref _active, value ? 1 : 0);
		}

		/// <summary>
		/// Log prefix used by every message from this provider.
		/// </summary>
		public string ID => $"gPro-{_providerInstanceID}";

		/// <summary>
		/// Returns null rather than throwing when the control is missing, its canvas has type None,
		/// or the query throws. The properties below build on this one, so a failure here makes
		/// each of them return null too.
		/// </summary>
		public Canvas Canvas
		{
			get
			{
				Canvas retVal = null;
				try
				{
					var c = _vizCtrl?.Canvas;
					if (c != null && c.Type() != HPS.Type.None)
					{
						retVal = c;
					}
				}
				catch (Exception)
				{
					// ignore, handle null return
				}

				return retVal;
			}
		}

		/// <summary>
		/// Same null-on-failure pattern, resolved from the canvas on each call.
		/// </summary>
		public WindowKey WindowKey
		{
			get
			{
				WindowKey retVal = null;
				try
				{
					var w = Canvas?.GetWindowKey();
					if (w != null && w.Type() != HPS.Type.None)
					{
						retVal = w;
					}
				}
				catch (Exception)
				{
					// ignore, handle null return
				}

				return retVal;
			}
		}

		public Layout Layout
		{
			get
			{
				Layout retVal = null;
				try
				{
					var l = Canvas?.GetAttachedLayout();
					if (l != null && l.Type() != HPS.Type.None)
					{
						retVal = l;
					}
				}
				catch (Exception)
				{
					// ignore, handle null return
				}

				return retVal;
			}
		}

		/// <summary>
		/// Front view of the canvas; ViewKey, Model and ModelKey are all derived from it.
		/// </summary>
		public View View
		{
			get
			{
				View retVal = null;
				try
				{
					var v = Canvas?.GetFrontView();
					if (v != null && v.Type() != HPS.Type.None)
					{
						retVal = v;
					}
				}
				catch (Exception)
				{
					// ignore, handle null return
				}

				return retVal;
			}
		}

		/// <summary>
		/// Segment of the front view. The camera, lights, culling, transparency and window colors
		/// set by this class live on this segment.
		/// </summary>
		public SegmentKey ViewKey
		{
			get
			{
				SegmentKey retVal = null;
				try
				{
					var k = View?.GetSegmentKey();
					if (k != null && k.Type() != HPS.Type.None)
					{
						retVal = k;
					}
				}
				catch (Exception)
				{
					// ignore, handle null return
				}

				return retVal;
			}
		}

		public Model Model
		{
			get
			{
				Model retVal = null;
				try
				{
					var m = View?.GetAttachedModel();
					if (m != null && m.Type() != HPS.Type.None)
					{
						retVal = m;
					}
				}
				catch (Exception)
				{
					// ignore, handle null return
				}

				return retVal;
			}
		}

		/// <summary>
		/// Segment of the model attached to the front view. It holds the glyph, texture and
		/// highlight-style portfolios, cutting sections and display-mode conditions.
		/// </summary>
		public SegmentKey ModelKey
		{
			get
			{
				SegmentKey retVal = null;

				try
				{
					var k = Model?.GetSegmentKey();
					if (k != null && k.Type() != HPS.Type.None)
					{
						retVal = k;
					}
				}
				catch (Exception)
				{
					// ignore, handle null return
				}

				return retVal;
			}
		}

		/// <summary>
		/// Holds "unknown" until Init reads the name from the window info control.
		/// </summary>
		public string GPUName { get; private set; } = "unknown";
		#endregion

		/// <summary>
		/// Returns fifteen kits, five each for highlight, select and highlect, in the same order
		/// for each group. Entries are null until CreateAndInitNewModel has created them.
		/// </summary>
		internal List<HighlightOptionsKit> GetAllHOKs() =>
			new List<HighlightOptionsKit>
			{
				HighlightHOK,
				HighlightHOKText,
				HighlightHOKTextFilledBackground,
				HighlightCADEntityHOK,
				HighlightCADHOK,

				SelectHOK,
				SelectHOKText,
				SelectHOKTextFilledBackground,
				SelectCADEntityHOK,
				SelectCADHOK,

				HighlectHOK,
				HighlectHOKText,
				HighlectHOKTextFilledBackground,
				HighlectCADEntityHOK,
				HighlectCADHOK
			};

		#region other key handles

		/// <summary>
		/// RemoveAll holds this lock for its whole teardown, including any model rebuild.
		/// </summary>
		public object ModelLock { get; private set; }

		public Dictionary<IntPtr, HOOPSGraphicsEntity> LiveKeys;

		public Dictionary<IntPtr, object> LivePoints;

		public Dictionary<IntPtr, List<HOOPSGraphicsPointHandle>> LivePointHandles;

		public Dictionary<HOOPSGraphicsEntity, HOOPSGraphicsEntity> LiveSets;

		/// <summary>
		/// Builds one lazy sequence from the keyed entities, the flattened lists of individual
		/// points and the point clouds. LivePoints values are filtered by type, so values of any
		/// other type are skipped. No lock is taken and enumeration is deferred, so the
		/// dictionaries must not change while the result is being enumerated.
		/// </summary>
		internal IEnumerable<HOOPSGraphicsEntity> GetAllEntities()
		{
			var gfxEntities = LiveKeys.Values;
			var separateIndividualPointEntities =
				LivePoints.Values.OfType<List<HOOPSGraphicsPoint>>().SelectMany(l => l);
			var pointCloudEntities = LivePoints.Values.OfType<HOOPSGraphicsPointCloud>();
			return gfxEntities.Concat(separateIndividualPointEntities).Concat(pointCloudEntities);
		}

		/// <summary>
		/// Segment manager created in the constructor and cleared by RemoveAll.
		/// </summary>
		public HOOPSSegmentMgr SegMgr;
		#endregion

		#region other HPS object handles
		/// <summary>
		/// The fifteen kits below are created by CreateAndInitNewModel. Each kit refers, by name,
		/// to a style whose colors the HighlightColor, SelectColor and HighlectColor setters
		/// rewrite.
		/// </summary>
		public HighlightOptionsKit HighlightHOK; // normal wireframe entities (and cad entity wireframe)

		public HighlightOptionsKit
			HighlightHOKText; // texts wireframe

		public HighlightOptionsKit
			HighlightHOKTextFilledBackground; // filled in text "sticker" - used for callout entities

		public HighlightOptionsKit
			HighlightCADEntityHOK; // was hover-over/highlight CAD entity outline type, similar to HighlightCADHOK (but may use different/special highlight color)

		public HighlightOptionsKit HighlightCADHOK; // general CAD model face/file-edge hover-over highlight type

		public HighlightOptionsKit SelectHOK; // normal wireframe entities (and cad entity wireframe)

		public HighlightOptionsKit
			SelectHOKText; // texts wireframe

		public HighlightOptionsKit
			SelectHOKTextFilledBackground; // filled in text "sticker" - used for callout entities

		public HighlightOptionsKit
			SelectCADEntityHOK; // was selection CAD entity outline type, similar to HighlightCADHOK (but may use different/special select color)

		public HighlightOptionsKit SelectCADHOK; // general CAD model face/file-edge selection highlight type

		public HighlightOptionsKit HighlectHOK; // normal wireframe entities (and cad entity wireframe)

		public HighlightOptionsKit
			HighlectHOKText; // texts wireframe

		public HighlightOptionsKit
			HighlectHOKTextFilledBackground; // filled in text "sticker" - used for callout entities

		public HighlightOptionsKit
			HighlectCADEntityHOK; // was "highlect" CAD entity outline type, similar to HighlightCADHOK (but may use different/special highlect color)

		public HighlightOptionsKit HighlectCADHOK; // general CAD model face/file-edge "highlect" highlight type
		#endregion

		#region static constants
		private const double _postAutoscaleFOVScale = 1.0;

		/// <summary>
		/// Used both as the anti-alias sample count when the window is created and as the
		/// depth-peeling layer count in UpdateForDisplayMode.
		/// </summary>
		private const int _antiAliasingNumSamples = 4;

		private const double _bloomStrength = 0.5;

		private const double _ambientOcclusionStrengthMultiplier = 0.05;

		internal enum AmbientOcclusionQuality
		{
			Fastest = PostProcessEffects.AmbientOcclusion.Quality.Fastest,
			Nicest = PostProcessEffects.AmbientOcclusion.Quality.Nicest,
		}

		// 'Fastest' favors performance, 'Nicest' favors quality.
		private const PostProcessEffects.AmbientOcclusion.Quality _ambientOcclusionQuality = PostProcessEffects.AmbientOcclusion.Quality.Nicest;

		/// <summary>
		/// Passed to Canvas.SetFrameRate on each display-mode refresh.
		/// </summary>
		private const double _fixedFPS = 0.0;

		private const double _hiddenLineDimFactor = 0.7; // dim factor for hidden lines

		private const double _eyeDomeLightingExponent = 60.0; //[1.0, 1000.0]

		private const double _eyeDomeLightingTolerance = 1.2; //[1.0E-3, 1.0E12]

		private const double _eyeDomeLightingStrength = 1.0; //[1.0, 25.0]

		/// <summary>
		/// Multiplied by the container's display scale factor and rounded before being used as the
		/// culling extent. For example, 1 at a factor of 1.5 rounds to 2, and at 1.25 it rounds to
		/// 1.
		/// </summary>
		private const int _extentCullingSizeInPixels = 1;

		/// <summary>
		/// Text size applied to the x, y and z label subsegments of the axis triad whenever
		/// ShowAxisTriad is set.
		/// </summary>
		private const float _axisTriadTextSizePixels = 14.0f;

		#endregion

		#region dynamic settings

		private bool _visualEffectsEnabled;

		/// <summary>
		/// Setting this re-applies the display mode, which rebuilds anti-aliasing, bloom and
		/// ambient occlusion from the flag unless a dev flag overrides them. Assignments made while
		/// inactive are ignored.
		/// </summary>
		public bool VisualEffectsEnabled
		{
			get => _visualEffectsEnabled;
			set
			{
				if (!Active)
				{
					return;
				}

				_visualEffectsEnabled = value;
				logger.Trace($"{ID}: app set VisualEffectsEnabled={VisualEffectsEnabled}");
				// Assigning the property to itself runs its setter, which calls
				// UpdateForDisplayMode; several setters here use the same idiom.
				DisplayMode = DisplayMode; // force refresh
			}
		}

		private bool _eyeDomeLightingEnabled;

		/// <summary>
		/// Read by UpdateForDisplayMode for the window's eye-dome lighting and by
		/// CaptureGraphicsToImage for the off-screen window.
		/// </summary>
		public bool EyeDomeLightingEnabled
		{
			get => _eyeDomeLightingEnabled;
			set
			{
				if (!Active)
				{
					return;
				}

				_eyeDomeLightingEnabled = value;
				DisplayMode = DisplayMode; // force refresh
			}
		}

		private double _selectionProximityInInches;

		/// <summary>
		/// Stored and logged with six decimals, together with the previous value. Init sets it to
		/// 0.1.
		/// </summary>
		public double SelectionProximityInInches
		{
			get => _selectionProximityInInches;
			set
			{
				if (!Active)
				{
					return;
				}

				var prev = _selectionProximityInInches;
				_selectionProximityInInches = value;
				logger.Trace($"{ID}, set SelectionProximityInInches = {_selectionProximityInInches:F6}, previous value was {prev:F6}");
			}
		}

		/// <summary>
		/// Pixel weights that CreateHOK applies to edges and lines: 3 for the plain and CAD-entity
		/// styles, 2 for the general CAD styles.
		/// </summary>
		private const double HighlightedLineThicknessInPixels = 3.0;

		private const double HighlightedCADEntityLineThicknessInPixels = 3.0;

		private const double HighlightedCADLineThicknessInPixels = 2.0;

		private bool _showDiagnostics;

		public bool ShowDiagnostics
		{
			get => _showDiagnostics;
			set
			{
				if (!Active)
				{
					return;
				}

				_showDiagnostics = !_showDiagnostics;
				var wdc = WindowKey.GetDebuggingControl();
				wdc.SetResourceMonitor(_showDiagnostics);
			}
		}

		private bool _showAxisTriad;

		/// <summary>
		/// Turns triad visibility and label text on or off together and re-applies the current
		/// triad rectangle as a custom location. It then sets the label size on each axis
		/// subsegment that exists.
		/// </summary>
		public bool ShowAxisTriad
		{
			get => _showAxisTriad;
			set
			{
				if (!Active)
				{
					return;
				}

				_showAxisTriad = value;
				var wr = AxisTriadWindowRect;
				// HPS Rectangle takes left, right, bottom and top in that order, matching the
				// fields read from the WindowRect.
				var r = new Rectangle(wr.Left, wr.Right, wr.Bottom, wr.Top);
				View.GetAxisTriadControl().SetVisibility(_showAxisTriad).SetLocation(AxisTriadControl.Location.Custom, r)
					.SetTextVisibility(_showAxisTriad);

				var axes = new[] {"x", "y", "z"};
				foreach (var x in axes)
				{
					// With false as the second argument, Subsegment does not create a missing axis
					// segment; a missing one is skipped.
					var sKey = View.GetAxisTriadControl().GetSegmentKey().Subsegment(x, false);
					if (sKey == null)
					{
						continue;
					}

					var tKit = sKey.GetTextAttributeControl();
					tKit.SetSize(_axisTriadTextSizePixels, Text.SizeUnits.Pixels);
				}
			}
		}

		/// <summary>
		/// Last rectangle set through AxisTriadWindowRect; while null, the getter falls back to the
		/// position the triad control reports.
		/// </summary>
		private Rectangle? _currentTriadRect;

		/// <summary>
		/// Returns a default rectangle while inactive; otherwise it converts the stored or reported
		/// HPS rectangle field by field.
		/// </summary>
		public WindowRect AxisTriadWindowRect
		{
			get
			{
				if (!Active)
				{
					return default;
				}

				var r = _currentTriadRect ?? View.GetAxisTriadControl().GetPosition();
				return new WindowRect
					{Left = r.left, Right = r.right, Bottom = r.bottom, Top = r.top};
			}
			set
			{
				if (!Active)
				{
					return;
				}

				_currentTriadRect = new Rectangle(value.Left, value.Right, value.Bottom, value.Top);
				View.GetAxisTriadControl().SetLocation(AxisTriadControl.Location.Custom, _currentTriadRect.Value);
			}
		}

		private NTransform _axisTriadFrame = new NTransform();

		/// <summary>
		/// The getter returns a copy. The setter stores a copy with its translation zeroed, so only
		/// orientation reaches the triad, and writes it to the triad segment's modelling matrix. A
		/// null value stores a new default NTransform.
		/// </summary>
		public NTransform AxisTriadFrame
		{
			get => _axisTriadFrame == null ? new NTransform() : new NTransform(_axisTriadFrame);
			set
			{
				if (value == null)
				{
					_axisTriadFrame = new NTransform();
				}
				else
				{
					var xf = new NTransform(value);
					xf.SetTranslation(new NVector()); // ignore translation in the axis triad frame
					_axisTriadFrame = xf;
				}

				// The matrix control takes floats, so the column-major doubles are narrowed one by
				// one.
				float[] vals = _axisTriadFrame.GetAsColMajorArray().Select(x => (float) x).ToArray(); 
				View.GetAxisTriadControl().GetSegmentKey().GetModellingMatrixControl().SetElements(vals);
			}
		}

		private FPSMeter _fpsMeter;

		/// <summary>
		/// Wraps the FPS meter's Enabled flag; Init turns it off, and assignments made while
		/// inactive are ignored.
		/// </summary>
		public bool ShowFPSMeter
		{
			get => _fpsMeter.Enabled;
			set
			{
				if (!Active)
				{
					return;
				}

				_fpsMeter.Enabled = value;
			}
		}

		private Color _backgroundColor;

		/// <summary>
		/// Writes the same color to the view's window color and window contrast color. Artistic
		/// mode paints model faces with the background color, so in that mode the whole display
		/// mode is re-applied.
		/// </summary>
		public Color BackgroundColor
		{
			get => _backgroundColor;
			set
			{
				if (!Active)
				{
					return;
				}

				_backgroundColor = value;
				var bgColor = value.GetHPSColorRGBA();
				var vmmc = ViewKey.GetMaterialMappingControl();
				vmmc.SetWindowColor(bgColor);
				vmmc.SetWindowContrastColor(bgColor);

				if (DisplayMode == DisplayMode.Artistic)
				{
					// force refresh
					DisplayMode = DisplayMode;
				}
			}
		}

		private DisplayMode _displayMode;

		/// <summary>
		/// Stores the mode and rebuilds every rendering setting through UpdateForDisplayMode.
		/// </summary>
		public DisplayMode DisplayMode
		{
			get => _displayMode;
			set
			{
				if (!Active)
				{
					return;
				}

				_displayMode = value;
				UpdateForDisplayMode();
			}
		}

		/// <summary>
		/// Rebuilds rendering from scratch. It first unsets every attribute group it touches on the
		/// window, view and model segments, then re-applies edge color, anti-aliasing, bloom,
		/// ambient occlusion, eye-dome lighting, frame rate, culling and transparency, then the
		/// settings for the chosen mode, and finally updates each container entity. Because of the
		/// unsets, anything set elsewhere through these same controls is lost on each call unless
		/// this method sets it again.
		/// </summary>
		private void UpdateForDisplayMode()
		{
			if (!Active)
			{
				return;
			}

			// post effect section
			var wpec = WindowKey.GetPostProcessEffectsControl();
			wpec.UnsetEverything();

			// color/textures section
			var wmmc = ((SegmentKey) WindowKey).GetMaterialMappingControl();
			wmmc.UnsetEverything();

			var swc = ((SegmentKey) WindowKey).GetSubwindowControl();
			swc.UnsetEverything();

			// anti-aliasing etc.
			var vvec = ViewKey.GetVisualEffectsControl();
			vvec.UnsetEverything();

			// main section
			var mswc = ModelKey.GetSubwindowControl();
			mswc.UnsetEverything();

			var mcsac = ModelKey.GetCuttingSectionAttributeControl();
			mcsac.UnsetEverything();

			var vtc = ViewKey.GetTransparencyControl();
			vtc.UnsetEverything();

			// culling...
			var vcc = ViewKey.GetCullingControl();
			vcc.UnsetEverything();

			var mmmc = ModelKey.GetMaterialMappingControl();
			mmmc.UnsetEverything();

			var mvc = ModelKey.GetVisibilityControl();
			mvc.UnsetEverything();

			var mhlac = ModelKey.GetHiddenLineAttributeControl();
			mhlac.UnsetEverything();

			var malc = ModelKey.GetAttributeLockControl();
			malc.UnsetEverything();

			var mvec = ModelKey.GetVisualEffectsControl();
			mvec.UnsetEverything();

			// Re-applies the edge and line colors that the model and window material-mapping
			// unsets above just cleared.
			EdgeColor = EdgeColor; // force update for display mode

			SetClippingPlaneSettings();

			var enableAA = VisualEffectsEnabled;
			// A -dev:AA flag parsed in Init takes precedence over VisualEffectsEnabled.
			if (_devFlagEnableAntialiasing != null)
			{
				// use flag from command line dev option
				enableAA = _devFlagEnableAntialiasing ?? false;
			}

			vvec.SetAntiAliasing(enableAA);

			bool enableBloom;
			// With integrated graphics bloom is forced off, but a -dev:BL flag checked next still
			// wins.
			if (IsIntegratedGfx)
			{
				logger.Trace($"{ID}: forcing bloom OFF, due to integrated gfx issue");
				enableBloom = false;
			}
			else
			{
				enableBloom = VisualEffectsEnabled;
			}

			if (_devFlagEnableBloom != null)
			{
				// use flag from command line dev option
				enableBloom = _devFlagEnableBloom ?? false;
			}

			wpec.SetBloom(enableBloom, (float) _bloomStrength);

			var enableAO = VisualEffectsEnabled;
			if (_devFlagEnableAmbientOcclusion != null)
			{
				// use flag from command line dev option
				enableAO = _devFlagEnableAmbientOcclusion ?? false;
			}

			// Ambient occlusion uses strength 0.05 and the quality chosen by the constant above.
			wpec.SetAmbientOcclusion(enableAO, (float) _ambientOcclusionStrengthMultiplier,
				(PostProcessEffects.AmbientOcclusion.Quality) _ambientOcclusionQuality);
			wpec.SetEyeDomeLighting(EyeDomeLightingEnabled, (float)_eyeDomeLightingExponent,
				(float)_eyeDomeLightingTolerance, (float)_eyeDomeLightingStrength);

			ModelKey.GetVisualEffectsControl().SetEyeDomeLightingEnabled(false);

			Canvas.SetFrameRate((float)_fixedFPS);

			// modes
			vcc.SetExtent((uint) Math.Round(_extentCullingSizeInPixels * _container.DisplayScaleFactor)).SetDeferralExtent(0);
			// Depth peeling reuses the anti-alias sample count, 4, as its layer count, with
			// blended transparency.
			vtc.SetAlgorithm(Transparency.Algorithm.DepthPeeling).SetDepthPeelingLayers(_antiAliasingNumSamples).SetMethod(Transparency.Method.Blended);

			// Back-face culling is turned off, so faces are drawn whichever way they point.
			vcc.SetBackFace(false);

			// conditions supported by Exchange, use these for app behavior control...
			ModelKey.GetConditionControl().ShowConditions(out var conds);
			// Removes each existing condition that starts with "DisplayMode=", so that after
			// SetCondition below exactly one such condition is set. For example, "DisplayMode=Pen"
			// is replaced by "DisplayMode=Wireframe".
			foreach (var cond in conds)
			{
				if (cond.IndexOf("DisplayMode=") == 0)
				{
					ModelKey.GetConditionControl().UnsetCondition(cond);
				}
			}

			ModelKey.SetCondition("DisplayMode=" + DisplayMode.ToString());

			// Modes not listed here get no mode-specific settings beyond the common ones above.
			switch (DisplayMode)
			{
				case DisplayMode.Wireframe:
					View.SetRenderingMode(Rendering.Mode.Wireframe);
					break;
				case DisplayMode.Technical:
					View.SetRenderingMode(Rendering.Mode.FastHiddenLine);
					ModelKey.GetSubwindowControl().SetRenderingAlgorithm(Subwindow.RenderingAlgorithm.FastHiddenLine);
					ModelKey.GetHiddenLineAttributeControl().SetVisibility(true).SetDimFactor((float) _hiddenLineDimFactor);
					break;
				// Flat shading with model faces painted the background color and lights off.
				// Material and light and line visibility are locked so model attributes cannot
				// override them, and perimeter and silhouette edges outline the shapes.
				case DisplayMode.Artistic:
					View.SetRenderingMode(Rendering.Mode.Flat);
					WindowKey.GetSubwindowControl().SetBackground(Subwindow.Background.SolidColor);
					ModelKey.GetMaterialMappingControl().SetFaceColor(BackgroundColor.GetHPSColorRGBA());
					ModelKey.GetAttributeLockControl()
						.SetLock(AttributeLock.Type.Material)
						.SetLock(AttributeLock.Type.VisibilityLights)
						.SetLock(AttributeLock.Type.VisibilityLines);
					ModelKey.GetVisibilityControl().SetPerimeterEdges(true).SetLights(false).SetLines(true);
					WindowKey.GetPostProcessEffectsControl().SetSilhouetteEdges(true, 1.0f, true);
					break;
				// Hidden-line rendering in which every line is drawn, edges are locked off, and
				// outlines come from faces plus silhouette edges.
				case DisplayMode.Pen:
					View.SetRenderingMode(Rendering.Mode.FastHiddenLine);
					ModelKey.GetSubwindowControl().SetRenderingAlgorithm(Subwindow.RenderingAlgorithm.FastHiddenLine);
					ModelKey.GetVisibilityControl().SetFaces(true).SetEdges(false).SetPerimeterEdges(false).SetLines(true);
					ModelKey.GetAttributeLockControl().SetLock(AttributeLock.Type.VisibilityEdges, true);
					ModelKey.GetHiddenLineAttributeControl().SetVisibility(false); // draws all lines
					WindowKey.GetPostProcessEffectsControl().SetSilhouetteEdges(true, 1.0f, true);
					break;
				case DisplayMode.ShadedWithEdges:
					View.SetRenderingMode(Rendering.Mode.GouraudWithLines);
					ModelKey.GetSubwindowControl().SetRenderingAlgorithm(Subwindow.RenderingAlgorithm.ZBuffer);
					break;
			}

			// Containers are updated last, after the model-level unsets, so they can re-apply
			// their own attributes; the lock matches the other LiveKeys iterations.
			lock (LiveKeys)
			{
				foreach (var ent in LiveKeys.Values)
				{
					if (ent is HOOPSGraphicsContainer c)
					{
						c.Update();
					}
				}
			}
		}

		private Color _edgeColor;

		/// <summary>
		/// Sets the model's edge and line color and the window's edge color, then updates each CAD
		/// model entity. Because UpdateForDisplayMode reassigns this property, the color survives
		/// display-mode changes.
		/// </summary>
		public Color EdgeColor
		{
			get => _edgeColor;
			set
			{
				if (!Active)
				{
					return;
				}

				_edgeColor = value;
				var edgeColor = value.GetHPSColorRGBA();
				ModelKey.GetMaterialMappingControl().SetEdgeColor(edgeColor).SetLineColor(edgeColor);
				((SegmentKey) WindowKey).GetMaterialMappingControl().SetEdgeColor(edgeColor);

				lock (LiveKeys)
				{
					foreach (var cadModelEnt in LiveKeys.Values.OfType<HOOPSGraphicsCADModel>())
					{
						cadModelEnt.Update();
					}
				}
			}
		}

		/// <summary>
		/// Looks up the kit's named style in each portfolio on the model segment and recolors that
		/// style's source segment. Faces, back faces and vertices take clr; text takes the
		/// black-or-white contrast color when requested; edges and lines take that contrast color
		/// at alpha 128 when requested. For example, a red clr with contrasting text gives red
		/// faces and text in whichever of black or white GetBlackOrWhiteWithMostContrast picks.
		/// </summary>
		private void UpdateHighlightColor(HighlightOptionsKit hok, Color clr, bool useContrastingColorForText,
			bool useContrastingColorForEdges)
		{
			if (!Active)
			{
				return;
			}

			hok.ShowStyleName(out var styleName);

			var contrastClr = clr.GetBlackOrWhiteWithMostContrast();
			var textColor = useContrastingColorForText ? contrastClr : clr;
			// The 128 alpha makes contrasting edges half transparent; without contrast, edges use
			// clr unchanged.
			var edgeAndLineColor = useContrastingColorForEdges ? Color.FromArgb(128, contrastClr.R, contrastClr.G, contrastClr.B) : clr;

			var faceColorMain = clr.GetHPSColorRGBA();
			var textColorMain = textColor.GetHPSColorRGBA();
			var edgeAndLineColorMain = edgeAndLineColor.GetHPSColorRGBA();

			// CreateHOK pushes its portfolio onto the same model segment, which is why the style
			// is found here.
			var pc = ModelKey.GetPortfolioControl().CheckHPSObject();
			pc.Show(out var portfolios);
			foreach (var p in portfolios)
			{
				if (p.ShowNamedStyleDefinition(styleName, out var nsd))
				{
					var styleSkey = nsd.GetSource();

					styleSkey.GetMaterialMappingControl().SetFaceColor(faceColorMain).SetBackFaceColor(faceColorMain)
						.SetEdgeColor(edgeAndLineColorMain).SetLineColor(edgeAndLineColorMain).SetVertexColor(faceColorMain)
						.SetTextColor(textColorMain);

					// Line visibility is turned on in each matched style, whatever the source
					// segment had.
					styleSkey.GetVisibilityControl().SetLines(true);
				}
			}
		}

		private Color _highlightColor;

		/// <summary>
		/// Each of the three color setters recolors its five kits with the same mix. The plain,
		/// filled-background and CAD-entity kits use contrasting text, the text kit keeps text in
		/// the color itself, and the general CAD kit keeps text in the color but uses contrasting
		/// semi-transparent edges.
		/// </summary>
		public Color HighlightColor
		{
			get => _highlightColor;
			set
			{
				if (!Active)
				{
					return;
				}

				_highlightColor = value;
				UpdateHighlightColor(HighlightHOK, value, true, false);
				UpdateHighlightColor(HighlightHOKText, value, false, false);
				UpdateHighlightColor(HighlightHOKTextFilledBackground, value, true, false);
				UpdateHighlightColor(HighlightCADEntityHOK, value, true, false);
				UpdateHighlightColor(HighlightCADHOK, value, false, true);
			}
		}

		private Color _selectColor;

		/// <summary>
		/// Same scheme as HighlightColor, applied to the five select kits.
		/// </summary>
		public Color SelectColor
		{
			get => _selectColor;
			set
			{
				if (!Active)
				{
					return;
				}

				_selectColor = value;
				UpdateHighlightColor(SelectHOK, value, true, false);
				UpdateHighlightColor(SelectHOKText, value, false, false);
				UpdateHighlightColor(SelectHOKTextFilledBackground, value, true, false);
				UpdateHighlightColor(SelectCADEntityHOK, value, true, false);
				UpdateHighlightColor(SelectCADHOK, value, false, true);
			}
		}

		private Color _highlectColor;

		/// <summary>
		/// Same scheme as HighlightColor, applied to the five highlect kits.
		/// </summary>
		public Color HighlectColor
		{
			get => _highlectColor;
			set
			{
				if (!Active)
				{
					return;
				}

				_highlectColor = value;
				UpdateHighlightColor(HighlectHOK, value, true, false);
				UpdateHighlightColor(HighlectHOKText, value, false, false);
				UpdateHighlightColor(HighlectHOKTextFilledBackground, value, true, false);
				UpdateHighlightColor(HighlectCADEntityHOK, value, true, false);
				UpdateHighlightColor(HighlectCADHOK, value, false, true);
			}
		}

		private Color _selectionBoxOutlineColor = Color.FromArgb(255, 255, 255, 255);

		/// <summary>
		/// Has no Active check and loops over the operators that Init creates, so it must only be
		/// set after Init; each rectangle-constructing operator receives the color.
		/// </summary>
		public Color SelectionBoxOutlineColor
		{
			get => _selectionBoxOutlineColor;
			set
			{
				_selectionBoxOutlineColor = value;
				foreach (var op in _operators)
				{
					if (op is ConstructRectangleOperator cro)
					{
						cro.SelectionBoxOutlineColor = value;
					}
				}
			}
		}

		private Color _selectionBoxFillColor = Color.FromArgb(50, 255, 255, 255);

		/// <summary>
		/// Same as SelectionBoxOutlineColor, for the fill color, which by default is white at alpha
		/// 50.
		/// </summary>
		public Color SelectionBoxFillColor
		{
			get => _selectionBoxFillColor;
			set
			{
				_selectionBoxFillColor = value;
				foreach (var op in _operators)
				{
					if (op is ConstructRectangleOperator cro)
					{
						cro.SelectionBoxFillColor = value;
					}
				}
			}
		}

		private Color _pmiTextColor = Color.FromArgb(255, 255, 255, 255);

		internal readonly string PMITextColorStyleName = "PMI text color style";

		/// <summary>
		/// Defines a named style in the model's portfolio, with a newly created root segment as its
		/// source, sets its text color and locks material text color on it. Each null-conditional
		/// step turns the assignment into a store-only operation when no model is attached. Each
		/// assignment creates another root segment.
		/// </summary>
		public Color PMITextColor
		{
			get => _pmiTextColor;
			set
			{
				_pmiTextColor = value;
				var pmc = Model?.GetPortfolioKey();
				var root = Database.CreateRootSegment();
				var nsd = pmc?.DefineNamedStyle(PMITextColorStyleName, root);
				var mmc = nsd?.GetSource()?.GetMaterialMappingControl();
				mmc?.SetTextColor(_pmiTextColor.GetHPSColorRGBA());
				var alc = nsd?.GetSource()?.GetAttributeLockControl();
				alc?.SetLock(AttributeLock.Type.MaterialTextColor);
			}
		}

		/// <summary>
		/// Key path from model up through view, layout and canvas; the world-to-window conversions
		/// in this class go through it. Returns null while inactive.
		/// </summary>
		public KeyPath GetBaseKeyPath()
		{
			if (!Active)
			{
				return null;
			}

			return new SprocketPath(Model, View, Layout, Canvas).GetKeyPath();
		}

		/// <summary>
		/// When the base path has nine or more keys, keeps only keys 3, 4, 5, 7 and 8; shorter
		/// paths are returned unchanged. For example, a path k0…k8 becomes [k3, k4, k5, k7, k8].
		/// </summary>
		public KeyPath GetOperatorKeyPath()
		{
			if (!Active)
			{
				return null;
			}

			// this removes the callout leader specific highlighting portion (if exists)
			var path = GetBaseKeyPath();
			path.ShowKeys(out var keys);
			return keys.Length < 9 ? path : new KeyPath(new[] {keys[3], keys[4], keys[5], keys[7], keys[8]});
		}

		private bool _enablePolySelect;

		/// <summary>
		/// Stores the flag and forwards it to each polygon-select operator in the list; ignored
		/// while inactive.
		/// </summary>
		public bool EnablePolySelect
		{
			get => _enablePolySelect;
			set
			{
				if (!Active)
				{
					return;
				}

				_enablePolySelect = value;
				foreach (var op in _operators)
				{
					var pso = op as SelectPolyOperator;
					if (pso != null)
					{
						pso.Enabled = _enablePolySelect;
					}
				}
			}
		}

		private bool _enableBoxSelect;

		/// <summary>
		/// Stores the flag and forwards it to each box-select operator, of which Init creates three
		/// with different modifiers.
		/// </summary>
		public bool EnableBoxSelect
		{
			get => _enableBoxSelect;
			set
			{
				if (!Active)
				{
					return;
				}

				_enableBoxSelect = value;
				foreach (var op in _operators)
				{
					if (op is SelectBoxOperator bso)
					{
						bso.Enabled = _enableBoxSelect;
					}
				}
			}
		}

		private bool _enableOrbitOperator;

		/// <summary>
		/// Stores the flag and forwards it to each orbit operator; Init turns it on.
		/// </summary>
		public bool EnableOrbitOperator
		{
			get => _enableOrbitOperator;
			set
			{
				if (!Active)
				{
					return;
				}

				_enableOrbitOperator = value;
				foreach (var op in _operators)
				{
					if (op is OrbitOperator oo)
					{
						oo.Enabled = _enableOrbitOperator;
					}
				}
			}
		}

		/// <summary>
		/// When false, HandleMouseEvent returns before any operator sees the event; this property
		/// has no Active check.
		/// </summary>
		public bool EnableOperators { get; set; }

		/// <summary>
		/// Does nothing until Init has created the polygon operator.
		/// </summary>
		public void CompleteCurrentPolySelect(GraphicalSelectionMethod selMethod)
		{
			_selectPolyOperator?.CompleteCurrentSelection(selMethod);
		}

		public void CancelCurrentPolySelect()
		{
			_selectPolyOperator?.CancelCurrentSelection();
		}

		#region dev flags
		/// <summary>
		/// Null means no override. Init sets these from -dev:NAME=VALUE command-line arguments, and
		/// once set they take precedence over VisualEffectsEnabled.
		/// </summary>
		private bool? _devFlagEnableAntialiasing;

		private bool? _devFlagEnableAmbientOcclusion;

		private bool? _devFlagEnableBloom;
		#endregion


		#endregion
		#region webupdate
		/// <summary>
		/// Starts at 0 and is claimed once by CompareExchange in Shutdown; it is never reset.
		/// </summary>
		private int _shutdownStarted;

		/// <summary>
		/// Tears down in an order that matters. Entities are removed while the provider is still
		/// Active, Active is then cleared so guarded members stop touching HOOPS, and after that
		/// the view and layout segments, model, light and window are deleted and the control is
		/// disposed. The control is detached from the Decorator on the UI thread, either inline or
		/// queued. Root segments that Init recorded as new are deleted last, and HOOPS is asked to
		/// release memory.
		/// </summary>
		public void Shutdown()
		{
			// Only the first caller on an active provider goes on. Later or concurrent calls
			// return at once, so teardown and the provider count decrement happen once.
			if (!Active || Interlocked.CompareExchange(ref _shutdownStarted, 1, 0) != 0)
			{
				// already shutdown
				return;
			}
			// RemoveAll returns early when inactive, so it has to run before Active is cleared;
			// cleanup is on and no new model is created.
			RemoveAll(true, false);
			Active = false;
			ViewKey.DeleteSafe();
			Layout?.GetSegmentKey().DeleteSafe();

			var numActive = Interlocked.Decrement(ref _numActiveProviders);
			logger.Trace($"{ID}: shutdown, count={numActive}");

			// Stops the control's updates before the model and window it renders are deleted.
			_vizCtrl.Active = false; // stops updates from occurring
			_fpsMeter.Enabled = false;

			Model.DeleteSafe();
			if (_mainDistantLight != null)
			{
				_mainDistantLight.DeleteSafe();
			}
			WindowKey.DeleteSafe();
			_vizCtrl.Dispose();

			foreach (var op in _operators)
			{
				op.Shutdown();
			}

			if (_attachPoint.Dispatcher.CheckAccess())
			{
				_attachPoint.Child = null;
			}
			else
			{
				// Captured in a local because _attachPoint is set to null just below, before the
				// queued callback runs. The callback clears the child only if it is still this
				// control, so a child installed later is left in place.
				System.Windows.Controls.Decorator curAttachPoint = _attachPoint;
				_attachPoint.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (curAttachPoint.Child == _vizCtrl)
					{
						curAttachPoint.Child = null;
					}
				}));
			}

			_attachPoint = null;
			_container = null;

			// Root keys are matched by instance ID against the set recorded at the end of Init;
			// null keys and keys of type None are skipped.
			var allRootKeys = GetRootKeys();
			var toRemove = new List<Key>();
			foreach (var root in allRootKeys)
			{
				if (root == null || root.Type() == HPS.Type.None)
				{
					continue;
				}

				var instanceID = root.GetInstanceIDSafe().ToString();
				if (_rootKeysToRemoveAtShutdown.Contains(instanceID))
				{
					toRemove.Add(root);
				}
			}

			foreach (var rk in toRemove)
			{
				rk.DeleteSafe();
			}
			_rootKeysToRemoveAtShutdown.Clear();

			Database.RelinquishMemory();
		}

		private readonly HashSet<string> _rootKeysToRemoveAtShutdown = new HashSet<string>();

		/// <summary>
		/// Source list of root keys that Init snapshots by instance ID and Shutdown compares
		/// against.
		/// </summary>
		private List<Key> GetRootKeys()
		{
			return new List<Key>
			{
				// nothing for now...
			};
		}

		/// <summary>
		/// Must run once after construction and before the rest of the provider is used. It parses
		/// dev flags, assigns the instance ID and counts the provider, creates the control on the
		/// UI thread at the attach point's size, reads the GPU name, and builds the operators,
		/// model and main light. It then wires the control's events and applies default colors,
		/// display mode, view, projection and operator flags. Any exception is logged, shown in a
		/// message box and rethrown.
		/// </summary>
		public void Init(bool visualEffectsEnabled, UnitsProfile graphicsUnitsProfile)
		{
			if (!Active)
			{
				return;
			}

			try
			{
				// Matches arguments such as "-dev:AA=0" case-insensitively; group 1 holds the flag
				// name and group 2 its value, both alphanumeric. The pattern is not anchored, so
				// it can match anywhere inside an argument.
				var regEx = new Regex("-dev:([a-zA-Z0-9]+)=([a-zA-Z0-9]+)", RegexOptions.IgnoreCase);

				foreach (var arg in Environment.GetCommandLineArgs())
				{
					var match = regEx.Match(arg);
					if (match?.Success != true || match.Groups.Count != 3)
					{
						continue;
					}

					var optName = match.Groups[1].Value;
					var val = match.Groups[2].Value;

					logger.Info($"got dev flag: name=\"{optName}\", value=\"{val}\"");

					// Any value other than the literal "0" enables a flag, so "-dev:AA=1" and
					// "-dev:AA=no" both turn anti-aliasing on. Names compare case-insensitively,
					// and unknown names are only logged.
					if (string.Compare(optName, "AA", true) == 0)
					{
						// do AA flag
						if (val != "0")
						{
							_devFlagEnableAntialiasing = true;
						}
						else
						{
							_devFlagEnableAntialiasing = false;
						}

						logger.Trace($"dev flag override, set anti-aliasing={_devFlagEnableAntialiasing}");
					}
					else if (string.Compare(optName, "AO", true) == 0)
					{
						// do Ambient Occlusion flag
						if (val != "0")
						{
							_devFlagEnableAmbientOcclusion = true;
						}
						else
						{
							_devFlagEnableAmbientOcclusion = false;
						}

						logger.Trace($"dev flag override, set ambient occlusion={_devFlagEnableAmbientOcclusion}");
					}
					else if (string.Compare(optName, "BL", true) == 0)
					{
						// do Bloom flag
						if (val != "0")
						{
							_devFlagEnableBloom = true;
						}
						else
						{
							_devFlagEnableBloom = false;
						}

						logger.Trace($"dev flag override, set bloom={_devFlagEnableBloom}");
					}
				}

				_providerInstanceID = Interlocked.Increment(ref _nextProviderInstanceID);
				var numProvs = Interlocked.Increment(ref _numActiveProviders);
				logger.Info(
					$"{ID}, init provider, visual effects = {visualEffectsEnabled}, numActiveProviders={numProvs}");

				// Windows 7 reports itself as Win32NT 6.1.
				IsWin7 = Environment.OSVersion.Platform == PlatformID.Win32NT &&
				         Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1;
				logger.Info(
					$"{ID}: platform info: Platform={Environment.OSVersion.Platform}, Version.Major={Environment.OSVersion.Version.Major}, Version.Minor={Environment.OSVersion.Version.Minor}, IsWin7={IsWin7}");

				GraphicsUnitsProfile = graphicsUnitsProfile;
				// Instance IDs of the root keys that exist before this provider creates anything;
				// the loop at the end of Init compares against this set.
				var rootKeysSnapshot = new HashSet<string>();
				foreach (var root in GetRootKeys())
				{
					if (root == null || root.Type() == HPS.Type.None)
					{
						continue;
					}

					rootKeysSnapshot.Add(root.GetInstanceIDSafe().ToString());
				}

				// Assigned to the field rather than the property, because the property setter
				// would start a display-mode refresh before any canvas exists.
				_visualEffectsEnabled = visualEffectsEnabled;

				_showDiagnostics = false;

				// Fallback size for when the attach point has not been laid out yet; otherwise its
				// actual size is rounded, so 812.6×480.4 becomes 813×480.
				var w = 800;
				var h = 600;
				if (_attachPoint.ActualWidth > 0.0 && _attachPoint.ActualHeight > 0.0)
				{
					w = (int) Math.Round(_attachPoint.ActualWidth);
					h = (int) Math.Round(_attachPoint.ActualHeight);
					logger.Debug(
						$"{ID}: canvas size: attach point size is available ({_attachPoint.ActualWidth},{_attachPoint.ActualHeight}), creating canvas at size ({w},{h})");
				}
				else
				{
					logger.Warn(
						$"{ID}: canvas size: attach point size is NOT available ({_attachPoint.ActualWidth},{_attachPoint.ActualHeight}), will use default canvas size of ({w},{h})");
				}

				// Creates the control with a name that includes the instance ID, attaches it to
				// the Decorator, and then forces surface initialization, which has to come after
				// the child is set.
				Action doInstance = () =>
				{
					var vizCtrlName = "HOOPSGraphicsProvider-Canvas-" + _providerInstanceID.ToString();
					var wOpts = new OffScreenWindowOptionsKit();
					var enableAA = VisualEffectsEnabled;
					if (_devFlagEnableAntialiasing != null)
					{
						// use flag from command line dev option
						enableAA = _devFlagEnableAntialiasing ?? false;
					}

					// The window's anti-alias capability is fixed here at creation, from
					// VisualEffectsEnabled or the AA dev flag, on the DirectX 11 driver.
					wOpts
						.SetAntiAliasCapable(enableAA, _antiAliasingNumSamples)
						.SetDriver(Window.Driver.DirectX11);

					_vizCtrl = new SprocketsWPFControl(vizCtrlName, wOpts, w, h, _updateLockObj);
					_attachPoint.Child = _vizCtrl;
					_vizCtrl.ForceInitializeSurface(); // needs to be called after the parent visual element child has been set
				};

				// some of these init calls MUST be on the UI thread, otherwise we get a "the calling thread cannot access this object because a different thread owns it" error in the control...
				if (_attachPoint.Dispatcher.CheckAccess())
				{
					doInstance();
				}
				else
				{
					// Invoke blocks until the control exists, so the WindowKey read just below is
					// available.
					_attachPoint.Dispatcher.Invoke(doInstance);
				}

				WindowKey.GetWindowInfoControl().ShowGPUName(out var gpuName);
				GPUName = gpuName;
				// The name is upper-cased before the check, so "Intel(R) UHD Graphics" sets
				// IsIntegratedGfx.
				IsIntegratedGfx = GPUName.ToUpper().Contains("INTEL");
				logger.Info($"{ID}, using GPU: {GPUName ?? "unknown"}, IsIntegratedGfx={IsIntegratedGfx}");

				// Clears the operators already on the view before the custom operators below are
				// attached to it.
				View.GetOperatorControl().UnsetEverything();

				_mouseOverOperator = new MouseOverOperator(this);
				_selectPolyOperator = new SelectPolyOperator(this);
				_dragEntityOperator = new DragEntityOperator(this, MouseButtons.ButtonLeft(), System.Windows.Input.Key.None);
				// Several operators share a button and are told apart by modifier: the left button
				// alone, with Space, Alt, Shift or Control. HandleMouseEvent calls them in exactly
				// this order.
				_operators = new List<CustomOperatorBase>()
				{
					new MouseWheelOperator(this, MouseWheelOperator.ZoomType.Accurate,
						ModifierKeys.KeyAlt()),
					_dragEntityOperator,
					new OrbitOperator(this, MouseButtons.ButtonRight(), System.Windows.Input.Key.None),
					new RotateOperator(this, MouseButtons.ButtonRight(), ModifierKeys.KeyControl()),
					new PanOperator(this, MouseButtons.ButtonMiddle(), System.Windows.Input.Key.None),
					new PanOperator(this, MouseButtons.ButtonLeft(), System.Windows.Input.Key.Space),
					new CenterViewOperator(this, MouseButtons.ButtonMiddle(), System.Windows.Input.Key.None),
					new CenterViewOperator(this, MouseButtons.ButtonLeft(), System.Windows.Input.Key.Space),
					_mouseOverOperator,
					_selectPolyOperator,
					new SelectBoxOperator(this, MouseButtons.ButtonLeft(), System.Windows.Input.Key.None),
					new SelectBoxOperator(this, MouseButtons.ButtonLeft(), ModifierKeys.KeyAlt()),
					new SelectBoxOperator(this, MouseButtons.ButtonLeft(), ModifierKeys.KeyShift()),
					new MouseSelectOperator(this, GraphicalSelectionMethod.LeftClick),
					new MouseSelectOperator(this, GraphicalSelectionMethod.RightClick),
					new MouseSelectOperator(this, GraphicalSelectionMethod.AltLeftClick),
					new ZoomBoxOperator(this, MouseButtons.ButtonLeft(), ModifierKeys.KeyControl())
				};
				if (_mouseOverOperator != null)
				{
					foreach (var o in _operators)
					{
						// Each rectangle-constructing or drag operator is registered with the
						// hover operator as an override.
						if (o is ConstructRectangleOperator || o is DragOperatorBase)
						{
							_mouseOverOperator.AddOverrideOperator(o);
						}
					}
				}

				// IMPORTANT: list must be in the right order, here (for mouse behaviors to work out properly)...

				foreach (var o in _operators)
				{
					o.OnViewAttached(View);
				}

				// The model has to exist before the color setters below, because they recolor
				// styles that CreateAndInitNewModel defines on the model segment.
				CreateAndInitNewModel();
				SetMainDistantLight();

				// events from wpf contol
				_vizCtrl.FilesDropped += OnFilesDropped;
				_vizCtrl.WindowSizeChanged += OnWindowSizeChanged;
				_vizCtrl.MouseEvent += OnMouseEvent;
				_vizCtrl.UpdateRequestEvent += OnUpdateRequestEventFromSprocket;

				// Defaults: transparent black background, green edges, red highlight, blue select,
				// cyan highlect, white selection-box outline and PMI text, and white selection-box
				// fill at alpha 50.
				BackgroundColor = Color.FromArgb(0, 0, 0, 0);
				EdgeColor = Color.FromArgb(0, 255, 0);
				HighlightColor = Color.FromArgb(255, 0, 0);
				SelectColor = Color.FromArgb(0, 0, 255);
				HighlectColor = Color.FromArgb(255, 0, 255, 255);
				SelectionBoxOutlineColor = Color.FromArgb(255, 255, 255);
				SelectionBoxFillColor = Color.FromArgb(50, 255, 255, 255);
				PMITextColor = Color.FromArgb(255, 255, 255, 255);
				// This assignment runs UpdateForDisplayMode, which needs the canvas, view and
				// model created above.
				DisplayMode = DisplayMode.Wireframe;

				// Starts from the oblique preset without animation, in perspective, with the triad
				// shown, polygon selection off and orbiting on.
				SetPresetView(PresetView.Oblique, false);
				SetProjection(Projection.Perspective);
				ShowAxisTriad = true;
				ShowFPSMeter = false;
				EnablePolySelect = false;
				EnableOrbitOperator = true;
				EnableOperators = true;

				SelectionProximityInInches = 0.1;

				// Root keys missing from the earlier snapshot appeared during Init and are queued
				// for deletion in Shutdown.
				foreach (var root in GetRootKeys())
				{
					if (root == null || root.Type() == HPS.Type.None)
					{
						continue;
					}
					var instanceID = root.GetInstanceIDSafe().ToString();
					if (! rootKeysSnapshot.Contains(instanceID))
					{
						_rootKeysToRemoveAtShutdown.Add(instanceID);
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error(ID + ": Graphics Init Exception, " + ex.Message, ex);
				System.Windows.MessageBox.Show("Graphics Init Exception: " + ex.Message);
				throw;
			}
		}
		#endregion

		/// <summary>
		/// Replaces the view's model. The old model is deleted and each operator is told it was
		/// detached; a new model is attached and each operator is told it was attached. Then glyph
		/// portfolios are pushed, the fifteen highlight styles are created, the stored colors are
		/// re-applied and the embedded textures are loaded. Init calls it, and so does RemoveAll
		/// when a new model is requested.
		/// </summary>
		private void CreateAndInitNewModel()
		{
			if (!Active)
			{
				return;
			}

			var oldModel = Model;
			oldModel.DeleteSafe();
			oldModel?.Dispose();

			foreach (var op in _operators)
			{
				op.OnModelDetached();
			}

			var model = Factory.CreateModel();
			View.AttachModel(model);
			foreach (var op in _operators)
			{
				op.OnModelAttached();
			}

			// point glyph portfolios...
			var defaultSegKey = ModelKey;

			// Each glyph is defined in its own portfolio, which is pushed onto the model segment
			// so the glyph names resolve there.
			var dotGlyph = GlyphKit.GetDefault(Glyph.Default.SolidCircle);
			var dotPort = Database.CreatePortfolio();
			dotPort.DefineGlyph("MyPointCloudGlyphDot", dotGlyph);
			defaultSegKey.GetPortfolioControl().Push(dotPort);

			var bigDotGlyph = GlyphKit.GetDefault(Glyph.Default.SolidCircle);
			var bigDotPort = Database.CreatePortfolio();
			bigDotPort.DefineGlyph("MyPointCloudGlyphBigDot", bigDotGlyph);
			defaultSegKey.GetPortfolioControl().Push(bigDotPort);

			var boxGlyph = GlyphKit.GetDefault(Glyph.Default.SquareWithTimes);
			var boxPort = Database.CreatePortfolio();
			boxPort.DefineGlyph("MyPointCloudGlyphBox", boxGlyph);
			defaultSegKey.GetPortfolioControl().Push(boxPort);

			var plusGlyph = GlyphKit.GetDefault(Glyph.Default.Plus);
			var plusPort = Database.CreatePortfolio();
			boxPort.DefineGlyph("MyPointCloudGlyphPlus", plusGlyph);
			defaultSegKey.GetPortfolioControl().Push(plusPort);

			// Every style starts black; the self-assignments further down recolor the styles from
			// the stored colors. The CAD kits are created with lighting off.
			HighlightHOK = CreateHOK(defaultSegKey, "HighlightHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedLineThicknessInPixels, true);
			HighlightHOKText = CreateHOK(defaultSegKey, "HighlightTextHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedLineThicknessInPixels, true);
			HighlightHOKTextFilledBackground = CreateHOK(defaultSegKey, "HighlightTextFilledBackgroundHighlightStyle",
				new RGBAColor(0.0f, 0.0f, 0.0f), HighlightedLineThicknessInPixels, true);
			HighlightCADEntityHOK = CreateHOK(defaultSegKey, "HighlightCADEntityHighlightStyle",
				new RGBAColor(0.0f, 0.0f, 0.0f), HighlightedCADEntityLineThicknessInPixels,
				false); // disable lights for CAD entity highlights because we don't have normals for them, currently!
			HighlightCADHOK = CreateHOK(defaultSegKey, "HighlightCADHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedCADLineThicknessInPixels,
				false); // disable lights for CAD entity highlights because we don't have normals for them, currently!

			SelectHOK = CreateHOK(defaultSegKey, "SelectHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedLineThicknessInPixels, true);
			SelectHOKText = CreateHOK(defaultSegKey, "SelectTextHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedLineThicknessInPixels, true);
			SelectHOKTextFilledBackground = CreateHOK(defaultSegKey, "SelectTextFilledBackgroundHighlightStyle",
				new RGBAColor(0.0f, 0.0f, 0.0f), HighlightedLineThicknessInPixels, true);
			SelectCADEntityHOK = CreateHOK(defaultSegKey, "SelectCADEntityHighlightStyle",
				new RGBAColor(0.0f, 0.0f, 0.0f), HighlightedCADEntityLineThicknessInPixels,
				false); // disable lights for CAD entity highlights because we don't have normals for them, currently!
			SelectCADHOK = CreateHOK(defaultSegKey, "SelectCADHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedCADLineThicknessInPixels,
				false); // disable lights for CAD entity highlights because we don't have normals for them, currently!

			HighlectHOK = CreateHOK(defaultSegKey, "HighlectHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedLineThicknessInPixels, true);
			HighlectHOKText = CreateHOK(defaultSegKey, "HighlectTextHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedLineThicknessInPixels, true);
			HighlectHOKTextFilledBackground = CreateHOK(defaultSegKey, "HighlectTextFilledBackgroundHighlightStyle",
				new RGBAColor(0.0f, 0.0f, 0.0f), HighlightedLineThicknessInPixels, true);
			HighlectCADEntityHOK = CreateHOK(defaultSegKey, "HighlectCADEntityHighlightStyle",
				new RGBAColor(0.0f, 0.0f, 0.0f), HighlightedCADEntityLineThicknessInPixels,
				false); // disable lights for CAD entity highlights because we don't have normals for them, currently!
			HighlectCADHOK = CreateHOK(defaultSegKey, "HighlectCADHighlightStyle", new RGBAColor(0.0f, 0.0f, 0.0f),
				HighlightedCADLineThicknessInPixels,
				false); // disable lights for CAD entity highlights because we don't have normals for them, currently!
			// Running the setters again gives the newly created styles the current colors in place
			// of the black they were created with.
			HighlightColor = HighlightColor;
			SelectColor = SelectColor;
			HighlectColor = HighlectColor;

			// Manifest resource names of the embedded PNGs; LoadTexture also uses them as the
			// image and texture names.
			string[] txrManifestResourcePaths =
			{
				"GARSALIA.Graphics.HOOPSVisualize.internal.textures.bullseye.png",
				"GARSALIA.Graphics.HOOPSVisualize.internal.textures.laydownTarget.png",
			};
			foreach (var txrManifestPath in txrManifestResourcePaths)
			{
				LoadTexture(defaultSegKey, txrManifestPath,
					Material.Texture.Parameterization.UV, out var imgSize);
				// Records each image size, which is (-1, -1) when loading failed early; the map is
				// public, so writes are locked.
				lock (TextureImageSizeMap)
				{
					TextureImageSizeMap[txrManifestPath] = imgSize;
				}
			}
		}

		/// <summary>
		/// Image sizes keyed by manifest resource path.
		/// </summary>
		public readonly Dictionary<string, Size> TextureImageSizeMap = new Dictionary<string, Size>();

		
		/// <summary>
		/// Creates a portfolio with a named style whose source is a new root segment. The style
		/// gets one color on every channel, no perimeter edges, lighting on or off, and edge and
		/// line weights in pixels, and it is drawn as an overlay with z values displaced by -300.
		/// The portfolio is pushed onto segKey so the name resolves there; the returned kit carries
		/// only the style name. Returns null while inactive.
		/// </summary>
		private HighlightOptionsKit CreateHOK(SegmentKey segKey, string highlightStyleName,
			RGBAColor highlightColor, double edgeLineThicknessPixels, bool enableLighting)
		{
			if (!Active)
			{
				return null;
			}

			var pKey = Database.CreatePortfolio();
			var nsd = pKey.DefineNamedStyle(highlightStyleName, Database.CreateRootSegment());
			var ckKit = nsd.GetSource();
			var mck = ckKit.GetMaterialMappingControl();
			mck.SetFaceColor(highlightColor).SetBackFaceColor(highlightColor).SetEdgeColor(highlightColor)
				.SetLineColor(highlightColor).SetVertexColor(highlightColor).SetTextColor(highlightColor);

			var vc = ckKit.GetVisibilityControl();
			vc.SetPerimeterEdges(false);
			vc.SetLights(enableLighting);

			var edgeAck = ckKit.GetEdgeAttributeControl();
			edgeAck.SetWeight((float) edgeLineThicknessPixels, Edge.SizeUnits.Pixels);

			var lineAck = ckKit.GetLineAttributeControl();
			lineAck.SetWeight((float) edgeLineThicknessPixels, HPS.Line.SizeUnits.Pixels);

			// this is crucial for when the highlights are displayed with on silhouette mode (reduces how much z-fighting there would otherwise be...)
			ckKit.GetDrawingAttributeControl().SetOverlay(Drawing.Overlay.WithZValues).SetGeneralDisplacement(-300);

			// highlight users defined Named Style
			segKey.GetPortfolioControl().Push(pKey);

			var hok = new HighlightOptionsKit();
			hok.SetStyleName(highlightStyleName);

			return hok;
		}

		/// <summary>
		/// Loads a png texture from the embedded image resources, defines it in a new portfolio
		/// and pushes that portfolio onto the given segment's portfolio stack.
		/// </summary>
		internal bool LoadTexture(SegmentKey segKey, string textureManifestResourcePath,
			Material.Texture.Parameterization textParam, out Size imgSize)
		{
			// read embedded image and get it's size
			imgSize = new Size(-1, -1); // invalid size by default

			if (!Active)
			{
				return false;
			}

			Assembly execAssembly = Assembly.GetExecutingAssembly();
			var theStream = execAssembly.GetManifestResourceStream(textureManifestResourcePath);
			if (theStream == null)
				return false;

			// First pass: the image is decoded with System.Drawing only to learn its width and
			// height.
			System.Drawing.Image tempTextImg = System.Drawing.Image.FromStream(theStream);
			if (tempTextImg == null)
				return false;
			imgSize.Width = tempTextImg.Width;
			imgSize.Height = tempTextImg.Height;

			// this chews through memory with the full preview image for some reason so we do it in two passes
			theStream = execAssembly.GetManifestResourceStream(textureManifestResourcePath);
			if (theStream == null)
				return false;

			// Second pass reads the raw PNG bytes; a short read makes the method return false
			// before anything is defined.
			var imgData = new byte[theStream.Length];
			// read to make and populate a local file buffer
			long numFileBytesRead = theStream.Read(imgData, 0, (int) theStream.Length);
			if (numFileBytesRead != theStream.Length)
				return false;

			ImageKit imgKit = new ImageKit();
			imgKit.SetData(imgData);
			imgKit.SetSize((uint) tempTextImg.Width, (uint) tempTextImg.Height);
			imgKit.SetFormat(HPS.Image.Format.Png);

			PortfolioKey port = Database.CreatePortfolio();

			// Image and texture are both named after the resource path, so either can be
			// referenced by that path once the portfolio is pushed.
			ImageDefinition imgDef = port.DefineImage(textureManifestResourcePath, imgKit);
			if (imgDef == null)
				return false;

			TextureOptionsKit texKit = new TextureOptionsKit();
			texKit.SetParameterizationSource(textParam);

			var texDef = port.DefineTexture(textureManifestResourcePath, imgDef, texKit);
			if (texDef == null)
				return false;

			segKey.GetPortfolioControl().Push(port);

			return true;
		}

		/// <summary>
		/// Deletes any existing main light before inserting the new one on the view segment, so
		/// only one main light is held.
		/// </summary>
		private void SetMainDistantLight(DistantLightKit light)
		{
			if (!Active)
			{
				return;
			}

			if (_mainDistantLight != null)
			{
				_mainDistantLight.DeleteSafe();
				_mainDistantLight?.Dispose();
				_mainDistantLight = null;
			}

			_mainDistantLight = ViewKey.InsertDistantLight(light);
		}

		/// <summary>
		/// With no direction given, uses (1, 0, -1.5) and marks the light as camera-relative.
		/// </summary>
		private void SetMainDistantLight(Vector? lightDirection = null)
		{
			if (!Active)
			{
				return;
			}

			var distantLightKit = new DistantLightKit();
			// the direction is relative to the camera rather than the world
			distantLightKit.SetDirection(lightDirection ?? new Vector(1.0f, 0.0f, -1.5f));
			distantLightKit.SetCameraRelative(true);
			SetMainDistantLight(distantLightKit);
		}

		private DistantLightKey _mainDistantLight;

		/// <summary>
		/// Logs the cached camera, then exports the view segment through HPS stream export and
		/// waits for it to finish; any exception is logged, not thrown.
		/// </summary>
		public void DumpDiagnosticFile(string file)
		{
			if (!Active)
			{
				return;
			}

			try
			{
				var cs = GetCameraState();
				logger.Trace(ID + ": camera state for diagnostic dump, " + cs);
				var viewKeyCopy = ViewKey;

				var opts = new Stream.ExportOptionsKit();
				var notifier = Stream.File.Export(file, viewKeyCopy, opts);
				notifier.Wait();
			}
			catch (Exception ex)
			{
				logger.Error(ID + ": exception during diagnostic dump, " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Asks each CAD model entity to write itself out, while holding the LiveKeys lock.
		/// </summary>
		private void DumpCADAsHSF()
		{
			if (!Active)
			{
				return;
			}

			lock (LiveKeys)
			{
				foreach (var ent in LiveKeys.Values)
				{
					if (ent is HOOPSGraphicsCADModel cad)
					{
						cad.DumpCADAsHSF();
					}
				}
			}
		}

		public bool IsKeyPressed(System.Windows.Input.Key key, bool exclusive) =>
			_container.IsKeyPressed(key, exclusive);

		/// <summary>
		/// Finds the fitted target camera by applying it, running Autoscale and reading back the
		/// live camera. It then restores the original camera instantly and moves to the target,
		/// animated over 0.5 s or at once. Each intermediate SetCameraState and the Autoscale call
		/// send a camera-changed notification.
		/// </summary>
		private void TransitionToNewCameraView(NVector cameraPosition, NUnitVector viewingDirection,
			NUnitVector upDirection, bool animate = true)
		{
			if (!Active)
			{
				return;
			}

			// we do this strange dance to get the correct field width for the new camera view
			var curCam = InnerGetCameraState();
			var newCam = CameraState.GetFreeLookCamera(cameraPosition, viewingDirection, upDirection,
				curCam.FieldWidth);
			SetCameraState(newCam, 0.0, null, true);
			Autoscale();
			newCam = InnerGetCameraState();

			// restore the current camera then start the transition
			SetCameraState(curCam, 0.0, null, true);
			SetCameraState(newCam, animate ? _cameraTransitionTimeSecsPresetViewSwitch : 0.0, null, true);
		}

		private const double _cameraTransitionTimeSecsPresetViewSwitch = 0.5;

		/// <summary>
		/// Chooses a unit camera position, viewing direction and up vector for the preset, with
		/// unknown values treated as Oblique. With a frame, the position is transformed as a point
		/// and the two directions as free vectors, so the frame's translation moves only the
		/// position.
		/// </summary>
		public void SetPresetView(PresetView pv, bool animate = true, NTransform relativeToFrame = null)
		{
			if (!Active)
			{
				return;
			}

			NVector cameraPosition = null;
			NUnitVector viewingDirection = null;
			NUnitVector upDirection = null;
			switch (pv)
			{
				case PresetView.Front:
					cameraPosition = new NVector(0.0, 0.0, 1.0);
					viewingDirection = new NUnitVector(0.0, 0.0, -1.0);
					upDirection = new NUnitVector(0, 1, 0);
					break;
				case PresetView.Back:
					cameraPosition = new NVector(0.0, -1.0, 0.0);
					viewingDirection = new NUnitVector(0.0, 1.0, 0.0);
					upDirection = new NUnitVector(0, 0, 1); // Up
					break;
				case PresetView.Right:
					cameraPosition = new NVector(1.0, 0.0, 0.0);
					viewingDirection = new NUnitVector(-1.0, 0.0, 0.0);
					upDirection = new NUnitVector(0.0, 0.0, 1.0);
					break;
				case PresetView.Left:
					cameraPosition = new NVector(0.0, 0.0, -1.0);
					viewingDirection = new NUnitVector(0.0, 0.0, 1.0);
					upDirection = new NUnitVector(0.0, -1.0, 0.0);
					break;
				case PresetView.Top:
					cameraPosition = new NVector(0.0, 1.0, 0.0);
					viewingDirection = new NUnitVector(0.0, -1.0, 0.0);
					upDirection = new NUnitVector(0.0, 0.0, 1.0);
					break;
				case PresetView.Bottom:
					cameraPosition = new NVector(-1.0, 0.0, 0.0);
					viewingDirection = new NUnitVector(1.0, 0.0, 0.0);
					upDirection = new NUnitVector(0.0, 0.0, 1.0);
					break;
				case PresetView.Oblique:
				default:
					cameraPosition = new NVector(1.0, -1.0, 1.0);
					viewingDirection = new NUnitVector(-1.0, 1.0, -1.0);
					upDirection = new NUnitVector(0.0, 0.0, 1.0);
					break;
			}

			if (relativeToFrame != null)
			{
				cameraPosition = relativeToFrame * cameraPosition;
				viewingDirection = new NUnitVector((NVector) (relativeToFrame * (NFreeVector) viewingDirection));
				upDirection = new NUnitVector((NVector) (relativeToFrame * (NFreeVector) upDirection));
			}

			TransitionToNewCameraView(cameraPosition, viewingDirection, upDirection, animate);
		}

		private Projection _curProjection;

		/// <summary>
		/// Stores the projection, which SetCameraState applies on its immediate path, sets it on
		/// the camera and notifies listeners.
		/// </summary>
		public void SetProjection(Projection p)
		{
			if (!Active)
			{
				return;
			}

			_curProjection = p;
			if (p == Projection.Ortho)
			{
				ViewKey.GetCameraControl().SetProjection(Camera.Projection.Orthographic);
			}
			else
			{
				ViewKey.GetCameraControl().SetProjection(Camera.Projection.Perspective);
			}

			FireCameraChangedNotification();
		}

		[System.Diagnostics.Conditional("ENABLE_VERBOSE_GRAPHICS_LOGGING")]
		private void GfxLogCameraState(CameraState cs)
		{
			if (!Active)
			{
				return;
			}

			var ratio = (cs.Position - cs.Target).Length() / cs.FieldWidth;
		}

		/// <summary>
		/// Reads the live camera straight from the view, bypassing the cache that GetCameraState
		/// reads.
		/// </summary>
		private CameraState InnerGetCameraState()
		{
			if (!Active)
			{
				return null;
			}

			ViewKey.ShowCamera(out var camKit);
			camKit.ShowField(out var width, out var height);
			camKit.ShowNearLimit(out var nearLim);
			camKit.ShowPosition(out var pos);
			camKit.ShowTarget(out var tar);
			camKit.ShowUpVector(out var up);
			camKit.ShowProjection(out var projType);
			return new HOOPSCameraState(width, height, nearLim, pos.GetNVector(), tar.GetNVector(),
				up.GetNUnitVector());
		}

		/// <summary>
		/// Built from the cached camera, which reflects the last SetCameraState, Autoscale or
		/// Update rather than the live view.
		/// </summary>
		public CameraState GetCameraState()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSCameraState(LastCameraState);
		}

		/// <summary>
		/// Works out, without animating, what Autoscale would produce for the given directions. A
		/// camera at the origin with field width 10 is applied, autoscaled and read back, and the
		/// previous camera is restored. Because stopInProgressAnimation is false, a running
		/// animation is not stopped.
		/// </summary>
		public CameraState GetAutoscaledCamera(NUnitVector viewDirection, NUnitVector upDirection,
			IEnumerable<IGraphicsEntity> entitiesToFit = null,
			IEnumerable<Sphere> spheresToFit = null, double? desiredPaddingInWindowUnits = default)
		{
			if (!Active)
			{
				return null;
			}

			// record camera state
			var curCam = InnerGetCameraState();

			// get autoscaled FOV width for the supplied view/up direction
			var cs = CameraState.GetFreeLookCamera(new NVector(0.0, 0.0, 0.0), viewDirection, upDirection, 10.0);
			SetCameraState(cs, 0.0, null, false);
			Autoscale(entitiesToFit, spheresToFit, desiredPaddingInWindowUnits);
			cs = InnerGetCameraState();

			// restore camera state
			SetCameraState(curCam, 0.0, null, false);

			return cs;
		}

		/// <summary>
		/// Ignores null. The state is normalized with EnsureValid, and a near limit of 0 is
		/// replaced by 0.3. With no positive transition time, the camera is written to the view,
		/// cached and announced. Otherwise a CameraAnimator is started from the cached camera
		/// toward cs, with a linear [0, 1] shape when fewer than two shape values are given. When
		/// stopInProgressAnimation is false and an animator exists, the animated request is
		/// dropped.
		/// </summary>
		public void SetCameraState(CameraState cs, double transitionTimeSecs = 0.0, double[] animationShape = null,
			bool stopInProgressAnimation = true)
		{
			if (!Active)
			{
				return;
			}

			if (cs == null)
			{
				return;
			}

			cs = cs.EnsureValid();

			// the internal camera model will sometimes fail without this code
			if (cs.NearLimit == 0.0)
			{
				cs = new HOOPSCameraState(cs.FieldWidth, cs.FieldHeight, 0.3, cs.Position,
					cs.Target, cs.UpVector);
			}

			if (stopInProgressAnimation)
			{
				StopCameraAnimation();
			}

			if (transitionTimeSecs <= 0.0)
			{
				// set camera immediately
				ViewKey.ShowCamera(out var camKit);
				// The immediate path takes the projection stored by SetProjection, not any
				// projection carried by cs.
				camKit.SetField((float) cs.FieldWidth, (float) cs.FieldHeight);
				camKit.SetNearLimit((float) cs.NearLimit);
				camKit.SetPosition(cs.Position.GetHPSPoint());
				camKit.SetTarget(cs.Target.GetHPSPoint());
				camKit.SetUpVector(cs.UpVector.GetHPSVector());
				camKit.SetProjection(_curProjection.GetHPSProjection());
				ViewKey.SetCamera(camKit);
				_lastCameraState = new CameraKit(camKit);
				FireCameraChangedNotification();
			}
			else
			{
				// animate camera
				if (_cameraAnimator != null && !stopInProgressAnimation)
				{
					// ignore requests to perturb the current camera animation
					return;
				}

				// start new camera animation
				if ((animationShape?.Length ?? 0) < 2)
				{
					// default/linear conversion...
					animationShape = new[] {0.0, 1.0};
				}
				else
				{
					var origAS = animationShape;
					animationShape = new double[origAS.Length];
					// make a copy of the array, so that changes in the other instance (e.g. in PropertyBag) do not affect the animator instance...
					for (var i = 0; i < origAS.Length; i++)
					{
						animationShape[i] = origAS[i];
					}
				}

				// The animation starts from the cached camera, which can differ from the live one
				// if nothing has refreshed the cache.
				_cameraAnimator = new CameraAnimator(this, GetCameraState(), cs, transitionTimeSecs, animationShape);
				_cameraAnimator.Start();
			}
		}

		private CameraAnimator _cameraAnimator;

		/// <summary>
		/// Stops the animator and clears the reference. Only this method clears it, and while it is
		/// set, animated requests with stopInProgressAnimation false are ignored.
		/// </summary>
		public void StopCameraAnimation()
		{
			if (!Active)
			{
				return;
			}

			if (_cameraAnimator != null)
			{
				_cameraAnimator.Stop();
				_cameraAnimator = null;
			}
		}
		#region web update

		/// <summary>
		/// Lock object handed to the control at creation.
		/// </summary>
		private readonly object _updateLockObj;

		/// <summary>
		/// Notifier of the last canvas update; Update uses it to refuse a call that would overlap
		/// an update still in progress.
		/// </summary>
		private UpdateNotifier _activeUpdateNotifier;

		/// <summary>
		/// Runs a full canvas update and then a refresh update, waiting for each. It then refreshes
		/// the cached bounds, camera and handedness and recomputes the operators' move tolerance. A
		/// call made while a previous update is in progress is logged as an error and skipped.
		/// </summary>
		public void Update()
		{
			if (!Active)
			{
				return;
			}

			if (_activeUpdateNotifier?.Status() == Window.UpdateStatus.InProgress)
			{
				logger.Error($"{ID}: overlapping graphics update requested");
				return;
			}

			// always wait for previous updates to complete first
			_activeUpdateNotifier = Canvas.UpdateWithNotifier();
			_activeUpdateNotifier.Wait();

			// first update may resize the canvas and therefore the extents may not be accurate right after the update,
			// so we perform an additional (quick) update to get up to date extents
			_activeUpdateNotifier = Canvas.UpdateWithNotifier(Window.UpdateType.Refresh);
			_activeUpdateNotifier.Wait();

			// The caches are refreshed only after both updates, so they reflect the canvas size
			// the second update settled on.
			var bk = ComputeSceneBoundingKit();
			_lastSceneBounds = new BoundingKit(bk);

			ViewKey.ShowCamera(out var camKit);
			_lastCameraState = new CameraKit(camKit);

			var vdac = ViewKey.GetDrawingAttributeControl();
			vdac.ShowWorldHandedness(out var hand);
			_lastHandedness = hand;

			CustomOperatorBase.ComputeMoveTol(this);
		}

		#endregion

		public void AddFPSSample(double fpsSampleValue)
		{
			if (!Active)
			{
				return;
			}

			_fpsMeter.AddFPSSample(fpsSampleValue);
		}

		/// <summary>
		/// Merges the bounds of the given entities and spheres and fits the view to them, or fits
		/// the whole world when nothing contributes. It then adjusts the field for padding around
		/// the on-screen extent, 0.1 window units unless given, re-caches the camera and sends a
		/// notification. Hidden entities are skipped only when the caller passed no entities.
		/// </summary>
		public void Autoscale(IEnumerable<IGraphicsEntity> entities = null, IEnumerable<Sphere> spheres = null,
			double? desiredPaddingInWindowUnits = default)
		{
			if (!Active)
			{
				return;
			}

			// Captured before entities may be replaced below, so when every entity is gathered
			// automatically, hidden ones are left out.
			var ignoreHiddenEntities = !entities.HasElements();
			// With nothing to fit, every entity is used, but only when a callout leader line
			// exists. Leader lines are then filtered out just below, so the other entities set the
			// bounds. Otherwise bk stays null and FitWorld fits the whole scene.
			if (!entities.HasElements() && !spheres.HasElements())
			{
				// consider callout leader lines...

				var allEnts = GetAllEntities();
				if (allEnts.OfType<HOOPSGraphicsCalloutLeaderLine>().Any())
				{
					// there exist callouts...
					entities = allEnts;
				}
			}

			if (entities.HasElements())
			{
				// ignore callout leader lines...
				entities = entities.Where(e => e.GetType() != typeof(HOOPSGraphicsCalloutLeaderLine));
			}

			BoundingKit bk = null;

			if (entities.HasElements())
			{
				foreach (var gfxEnt in entities)
				{
					if (ignoreHiddenEntities && !gfxEnt.Visible)
					{
						continue;
					}

					if (gfxEnt is HOOPSGraphicsEntity ent)
					{
						var entBK = ent.ComputeBoundingKit().Validate("Autoscale(1)");
						if (bk == null)
						{
							bk = entBK;
						}
						else
						{
							// As in ComputeSceneBoundingKit, only cuboids are merged into the
							// running volume.
							bk.ShowVolume(out var tgt, out var merged);
							entBK.ShowVolume(out _, out var src);
							merged.Merge(src);
							bk.SetVolume(merged);
							bk = bk.Validate("Autoscale(2)");
						}
					}
				}
			}

			if (spheres.HasElements())
			{
				foreach (var sph in spheres)
				{
					// Each sphere's center is its transform's translation and its radius is
					// narrowed to float.
					var simpleSphKit = new SimpleSphere(sph.Transform.GetTranslation().GetHPSPoint(), (float) sph.Radius);
					if (bk == null)
					{
						bk = new BoundingKit();
						bk.SetVolume(simpleSphKit);
						bk = bk.Validate("Autoscale(3)");
					}
					else
					{
						bk.ShowVolume(out var dest, out var cuboidMerger);
						cuboidMerger.Merge(simpleSphKit);
						bk.SetVolume(cuboidMerger);
						bk = bk.Validate("Autoscale(4)");
					}
				}
			}

			if (bk != null)
			{
				View.FitWorld(bk.Validate("Autoscale(5)"));
			}
			else
			{
				View.FitWorld();
			}

			// The FPS meter is switched off during the padding passes and switched back on
			// afterward if it was on.
			var enableFPSMeter = ShowFPSMeter;
			if (enableFPSMeter)
			{
				ShowFPSMeter = false;
			}

			// After autoscaling (after changing the field width) the extents of everything in the scene will change, therefore if those changes needed
			// it must be done afterwards, as so:
			if (desiredPaddingInWindowUnits == null)
			{
				desiredPaddingInWindowUnits = 0.1; // use default if none is supplied...
			}

			if (desiredPaddingInWindowUnits != null)
			{
				Rectangle? extent = null;

				ViewKey.GetCameraControl().ShowProjection(out var cameraType);
				// For a perspective camera, padding is computed once in orthographic mode, then
				// the projection is restored and a second pass runs. Orthographic cameras get only
				// the second pass.
				if (cameraType != Camera.Projection.Orthographic)
				{
					// unfortunately we seem to have issues with padding when using perspective camera transform,
					// so we set it to orthographic temporarily, compute the padding, then put it back in the camera
					// state the camera.
					// This isn't a terrible choice for principled behavior among view types, as the padding approximates the
					//	2D screen space padding that the user expects.
					ViewKey.GetCameraControl().SetProjection(Camera.Projection.Orthographic);

					// must do two extent computations in this mode because changing projection can change learned extents...
					extent = ComputeExtent(entities, spheres, ignoreHiddenEntities); // first pass
					PostAutoscaleAdjustForDesiredPaddingInWindowUnits(
						desiredPaddingInWindowUnits.GetValueOrDefault(), extent);

					ViewKey.GetCameraControl().SetProjection(cameraType); // restore while in loop
				}
				extent = ComputeExtent(entities, spheres, ignoreHiddenEntities); // second pass to compute proper extents, if needed...
				PostAutoscaleAdjustForDesiredPaddingInWindowUnits(desiredPaddingInWindowUnits.GetValueOrDefault(), extent);
			}

			if (enableFPSMeter)
			{
				ShowFPSMeter = true;
			}

			ViewKey.ShowCamera(out var camKit);
			_lastCameraState = new CameraKit(camKit);

			FireCameraChangedNotification();
		}

		/// <summary>
		/// Rechecks callout leader line visibility before the container hears about the camera
		/// change.
		/// </summary>
		private void FireCameraChangedNotification()
		{
			DoCalloutLeaderLineVisibilityCheck();
			_container.OnGraphicsCameraChanged();
		}

		/// <summary>
		/// Iterates a copy of the leader lines, so the updates a check triggers do not disturb the
		/// enumeration.
		/// </summary>
		private void DoCalloutLeaderLineVisibilityCheck()
		{
			lock (LiveKeys)
			{
				foreach (var gfxEnt in LiveKeys.Values.OfType<HOOPSGraphicsCalloutLeaderLine>().ToList())
				{
					if (gfxEnt != null)
					{
						DoCalloutLeaderLineVisibilityCheck(gfxEnt,false);
					}
				}
			}
		}

		/// <summary>
		/// An argument that is not a HOOPS leader line, null included, rechecks every leader line
		/// instead. A line is hidden when its frame origin projects outside [-1, 1] on x or y in
		/// inner-window space; for example, x = 1.2 hides it. The entity is updated and the
		/// container notified only when the hidden state changes, or on every call when
		/// alwaysNotify is set.
		/// </summary>
		public void DoCalloutLeaderLineVisibilityCheck(IGraphicsCalloutLeaderLine lli, bool alwaysNotify)
		{
			if (!(lli is HOOPSGraphicsCalloutLeaderLine graphicsLLI))
			{
				DoCalloutLeaderLineVisibilityCheck();
				return;
			}

			var visible = true;
			var windowPos = ConvertWorldToWindow(graphicsLLI.Frame.GetTranslation().Yield()).FirstOrDefault();
			if (windowPos.x < -1.0f || windowPos.x > 1.0f || windowPos.y < -1.0f || windowPos.y > 1.0f)
			{
				visible = false;
			}

			var doHide = !visible;
			if (alwaysNotify || graphicsLLI.OutOfBoundsHideOverride != doHide)
			{
				graphicsLLI.OutOfBoundsHideOverride = doHide;
				graphicsLLI.Update();

				_container?.OnGraphicsCalloutLeaderLineVisibilityToggle(graphicsLLI.UserData, !doHide);
			}
		}

		/// <summary>
		/// Unions the window rectangles of the entities with the rectangle of each sphere's
		/// bounding cuboid; returns null when nothing contributes.
		/// </summary>
		private Rectangle? ComputeExtent(IEnumerable<IGraphicsEntity> entities, IEnumerable<Sphere> spheres,
			bool ignoreHiddenEntities)
		{
			Rectangle? result = default;
			if (entities.HasElements())
			{
				foreach (var ent in entities)
				{
					if (ignoreHiddenEntities && !ent.Visible)
					{
						continue;
					}

					if (ent is HOOPSGraphicsEntity graphicsEnt)
					{
						var tmpExt = graphicsEnt.ComputeExtent();
						if (result == null)
						{
							result = tmpExt;
						}
						else
						{
							result = result.GetValueOrDefault().Union(tmpExt);
						}
					}
				}
			}

			if (spheres.HasElements())
			{
				foreach (var sph in spheres)
				{
					var simpleSphKit =
						new SimpleSphere(sph.Transform.GetTranslation().GetHPSPoint(), (float) sph.Radius);
					var bk = new BoundingKit();
					bk.SetVolume(simpleSphKit);
					var bkExt = ComputeExtentFromBoundingKit(bk);
					if (result == null)
					{
						result = bkExt;
					}
					else
					{
						result = result.GetValueOrDefault().Union(bkExt);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Projects the eight cuboid corners into inner-window space and keeps the minimum and
		/// maximum of x and y. For example, corners landing within x ∈ [-0.4, 0.6] and y ∈ [-0.2,
		/// 0.3] give Rectangle(-0.4, 0.6, -0.2, 0.3).
		/// </summary>
		private Rectangle ComputeExtentFromBoundingKit(BoundingKit bk)
		{
			bk.ShowVolume(out _, out var cuboid);
			var cuboidPts = new Point[8];
			cuboid.Generate_Cuboid_Points(cuboidPts);
			var gbpKeyPath = GetBaseKeyPath();

			var blCorner = new Point(float.MaxValue, float.MaxValue, 0);
			var trCorner = new Point(float.MinValue, float.MinValue, 0);

			foreach (var pt in cuboidPts)
			{
				gbpKeyPath.ConvertCoordinate(Coordinate.Space.World, pt, Coordinate.Space.InnerWindow,
					out var windowPt);
				blCorner.x = Math.Min(blCorner.x, windowPt.x);
				blCorner.y = Math.Min(blCorner.y, windowPt.y);
				trCorner.x = Math.Max(trCorner.x, windowPt.x);
				trCorner.y = Math.Max(trCorner.y, windowPt.y);
			}

			return new Rectangle(blCorner.x, trCorner.x, blCorner.y, trCorner.y);
		}

		/// <summary>
		/// First dollies the camera so the extent's center sits on the view axis. It then widens
		/// the extent to the window's aspect and scales the field so that the extent fills the
		/// window minus the padding on each side.
		/// </summary>
		private void PostAutoscaleAdjustForDesiredPaddingInWindowUnits(double desiredPaddingInWindowUnits,
			Rectangle? extent = default)
		{
			// Adjust the autoscaling such that it is exactly fit to the window (this also centers the object in the screen) but ADDITIONALLY,
			// adjust it such that there is an additional width (and height) of desiredPaddingInWindowUnits in NDC space around the objects on screen...

			// 1. move the camera to the correct position (this gives us the proper size of the bounding box below)

			var kp = new SprocketPath(Canvas).GetKeyPath();

			// 2. get the bounding box with the camera in the proper position
			Rectangle bk;
			// When no extent is supplied, the extent of everything under the canvas path is used.
			if (extent != null)
			{
				bk = extent.GetValueOrDefault();
			}
			else
			{
				kp.ComputeExtent(out bk);
			}

			var leftTop = new Point(bk.left, bk.top, 0.0f);
			var rightBot = new Point(bk.right, bk.bottom, 0.0f);

			// 3. find the center of that bounding box
			var desiredCenter = new Point(((leftTop.x + rightBot.x) * 0.5f), (leftTop.y + rightBot.y) * 0.5f, 0.0f);
			kp.ConvertCoordinate(Coordinate.Space.Window, desiredCenter, Coordinate.Space.Camera, out desiredCenter);

			// 4. make sure the camera is centered on that point (dolly to make it so that the view center is on the pt or bounding box)
			kp.ShowNetCamera(out var cam);
			cam.ShowPosition(out var pos);
			kp.ConvertCoordinate(Coordinate.Space.World, pos, Coordinate.Space.Camera, out pos);
			var delta = new Point(pos.x - desiredCenter.x, pos.y - desiredCenter.y, pos.z - desiredCenter.z);
			// Moves the camera in its own x and y by the offset from its position to the extent
			// center, leaving depth unchanged.
			ViewKey.GetCameraControl().Dolly(-delta.x, -delta.y, 0.0f);

			// 5. change the field width and height such that we get additional padding around the bounding box of some constant amount
			kp.ConvertCoordinate(Coordinate.Space.Window, leftTop, Coordinate.Space.Camera, out leftTop);
			kp.ConvertCoordinate(Coordinate.Space.Window, rightBot, Coordinate.Space.Camera, out rightBot);
			// Extent size in camera units; the absolute values discard orientation.
			var bkSize = new Point(leftTop.x - rightBot.x, leftTop.y - rightBot.y, leftTop.z - rightBot.z);
			bkSize.x = Math.Abs(bkSize.x);
			bkSize.y = Math.Abs(bkSize.y);

			// adjust to pixel size of window
			rightBot.x = 1.0f;
			rightBot.y = -1.0f;
			rightBot.z = 0.0f;
			kp.ConvertCoordinate(Coordinate.Space.Window, rightBot, Coordinate.Space.Pixel, out rightBot);

			// Grows the extent along its shorter direction so its aspect matches the window's. For
			// example, a window aspect of 0.5 and a 2×2 extent take the else branch, and x becomes
			// 4, giving 4×2.
			var widthAspect = rightBot.y / rightBot.x;
			var bkAspect = bkSize.y / bkSize.x;
			if (bkAspect < widthAspect)
			{
				bkSize.y *= widthAspect / bkAspect;
			}
			else
			{
				bkSize.x *= bkAspect / widthAspect;
			}

			// A padding of 0.1 gives the window point (-0.8, 0.8). After conversion to pixels,
			// scaleW = right / (right - padded); with a right edge at 1000 and the padded point at
			// 100 that is 1000/900 ≈ 1.11, so the field is made about 11% wider.
			var bkPad = new Point((float) (-1.0f + desiredPaddingInWindowUnits * 2.0),
				(float) (1.0f - desiredPaddingInWindowUnits * 2.0), 0.0f);
			kp.ConvertCoordinate(Coordinate.Space.Window, bkPad, Coordinate.Space.Pixel, out var worldPad);
			var scaleW = (rightBot.x) / (rightBot.x - worldPad.x);
			var scaleH = (rightBot.y) / (rightBot.y - worldPad.y);
			ViewKey.GetCameraControl().SetField(bkSize.x * scaleW, bkSize.y * scaleH);
		}

		/// <summary>
		/// Keeps the cached camera's position, up vector and field width, and aims the camera at pt
		/// over the given transition time.
		/// </summary>
		public void LookAt(NVector pt, double cameraTransitionTimeSecs)
		{
			if (!Active)
			{
				return;
			}

			var cs = GetCameraState();
			var newDir = new NUnitVector(pt - cs.Position);
			newDir.Normalize();
			var newCam = CameraState.GetTargetedCamera(pt, newDir, cs.UpVector, cs.FieldWidth);

			SetCameraState(newCam, cameraTransitionTimeSecs, null, true);
		}

		/// <summary>
		/// Renders the view segment into an off-screen window sized from the attach point times
		/// scaleFactor, using DesiredSize before layout. For example, 800×600 at 1.5 gives
		/// 1200×900. Post effects match the screen, the background is temporarily white, and the
		/// result is decoded from PNG into a System.Drawing.Image. Returns null for a non-positive
		/// scale.
		/// </summary>
		public object CaptureGraphicsToImage(double scaleFactor = 1.0)
		{
			if (!Active)
			{
				return null;
			}

			if (scaleFactor <= 0.0)
			{
				return null;
			}

			var previewWidth = _attachPoint.ActualWidth;
			var previewHeight = _attachPoint.ActualHeight;
			if (previewWidth == 0 || previewHeight == 0)
			{
				previewWidth = _attachPoint.DesiredSize.Width;
				previewHeight = _attachPoint.DesiredSize.Height;
			}

			var cap = Database.CreateOffScreenWindow((uint) Math.Round(previewWidth * scaleFactor),
				(uint) Math.Round(previewHeight * scaleFactor));

			cap.IncludeSegment(ViewKey); // sets up rendering

			// post processing matches the on-screen settings
			cap.GetPostProcessEffectsControl().SetBloom(VisualEffectsEnabled, (float) _bloomStrength);
			cap.GetPostProcessEffectsControl().SetAmbientOcclusion(VisualEffectsEnabled,
				(float) _ambientOcclusionStrengthMultiplier, (PostProcessEffects.AmbientOcclusion.Quality) _ambientOcclusionQuality);
			cap.GetPostProcessEffectsControl().SetEyeDomeLighting(EyeDomeLightingEnabled,
				(float)_eyeDomeLightingExponent, (float)_eyeDomeLightingTolerance, (float)_eyeDomeLightingStrength);

			// set BGND to be white in capture
			ViewKey.GetMaterialMappingControl().ShowWindowColor(out var oldType, out var oldWinClr, out var unused);
			ViewKey.GetMaterialMappingControl().ShowWindowContrastColor(out var oldType2, out var oldWinCntsClr,
				out var unused2);
			var white = new RGBAColor(1.0f, 1.0f, 1.0f);
			ViewKey.GetMaterialMappingControl().SetWindowColor(white).SetWindowContrastColor(white);

			cap.UpdateWithNotifier().Wait();

			cap.GetWindowOptionsControl().ShowImage(HPS.Image.Format.Png, out var img);
			img.ShowData(out var data);

			// The MemoryStream is not disposed, because GDI+ expects the stream of an image loaded
			// with FromStream to stay open for the image's lifetime.
			var retVal = System.Drawing.Image.FromStream(new MemoryStream(data, false));

			// restore BGND to normal
			ViewKey.GetMaterialMappingControl().SetWindowColor(oldWinClr).SetWindowContrastColor(oldWinCntsClr);
			cap.DeleteSafe();
			cap.Dispose();
			return retVal;
		}

		private void SetClippingPlaneSettings()
		{
			if (!Active)
			{
				return;
			}
		}

		/// <summary>
		/// Removes every cutting section from the model segment, then inserts one cutting section
		/// per plane; a null or empty list only clears.
		/// </summary>
		public void SetClippingPlanes(IList<GARSALIA.Geometry.Plane> clippingPlanes)
		{
			if (!Active)
			{
				return;
			}

			ModelKey.Flush(Search.Type.CuttingSection);
			if (clippingPlanes != null && clippingPlanes.Any())
			{
				foreach (var p in clippingPlanes)
				{
					var o = p.GetOrigin();
					var n = p.GetAxis();
					n.Reverse(); // we use clip planes in GIS-oriented sense, that the normal points INTO the half space, not OUT...
					var hpsPl = new HPS.Plane[]
					{
						new HPS.Plane(o.GetHPSPoint(), n.GetHPSVector())
					};
					var cs = new CuttingSectionKit();
					cs.SetPlanes(hpsPl);
					ModelKey.InsertCuttingSection(cs);
				}
			}

			SetClippingPlaneSettings();
		}

		/// <summary>
		/// Keeps entity resources, with cleanup off, and rebuilds the model.
		/// </summary>
		public void RemoveAll() => RemoveAll(false, true);

		/// <summary>
		/// Holding ModelLock, removes each keyed entity, individual point, point cloud and point
		/// handle and clears each registry. It iterates copies, so Remove calls can change the
		/// registries without breaking the loops. With initNewModel, the model is rebuilt and the
		/// display mode and FPS meter state are applied again.
		/// </summary>
		public void RemoveAll(bool doCleanup, bool initNewModel)
		{
			if (!Active)
			{
				return;
			}

			logger.Trace(ID + ": remove all");
			lock (ModelLock)
			{
				_fpsMeter.Clear();

				lock (LiveKeys)
				{
					foreach (var dk in LiveKeys.Values.ToList())
					{
						dk.Remove(doCleanup);
					}

					LiveKeys.Clear();
				}

				lock (LivePoints)
				{
					foreach (var l in LivePoints.Values.ToList())
					{
						if (l is List<HOOPSGraphicsPoint> pts)
						{
							foreach (var pt in pts.ToList())
							{
								pt.Remove(doCleanup);
							}

							pts.Clear();
						}
						else if (l is HOOPSGraphicsPointCloud ptck)
						{
							ptck.Remove(doCleanup);
						}
					}

					LivePoints.Clear();
				}

				lock (LivePointHandles)
				{
					foreach (var handles in LivePointHandles.Values.ToList())
					{
						foreach (var handle in handles)
						{
							handle.RemovePointFromShell(doCleanup);
						}

						handles.Clear();
					}

					LivePointHandles.Clear();
				}

				LiveSets.Clear(); // the above iterators should have removed the handles from their owner sets
				SegMgr.Clear();

				if (initNewModel)
				{
					CreateAndInitNewModel();

					// reset tracking properties and restore display mode
					DisplayMode = DisplayMode; // force refresh
					// Assigning the flag to itself applies the meter state again after the model
					// rebuild.
					_fpsMeter.Enabled = _fpsMeter.Enabled; // force refresh
				}
			}
		}
		#region create types functions
		
		/// <summary>
		/// Each Add method returns a new wrapper bound to this provider, or null while inactive.
		/// </summary>
		public IGraphicsCylinder AddCylinder()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsCylinder(this);
		}

		public IGraphicsCircle AddCircle()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsCircle(this);
		}

		public IGraphicsEllipse AddEllipse()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsEllipse(this);
		}

		public IGraphicsSphere AddSphere()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsSphere(this);
		}

		public IGraphicsParaboloid AddParaboloid()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsParaboloid(this);
		}

		public IGraphicsCone AddCone()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsCone(this);
		}

		public IGraphicsPlane AddPlane()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsPlane(this);
		}

		public IGraphicsLine AddLine()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsLine(this);
		}

		public IGraphicsPolyLine AddPolyLine()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsPolyLine(this);
		}

		public IGraphicsSlot AddSlot()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsSlot(this);
		}

		public IGraphicsPoint AddPoint()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsPoint(this);
		}

		public IGraphicsPointCloud AddPointCloud()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsPointCloud(this);
		}

		public IGraphicsMesh AddMesh()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsMesh(this);
		}

		public IGraphicsCADModel AddCADModel()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsCADModel(this);
		}

		public IGraphicsFrame AddFrame()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsFrame(this);
		}

		public IGraphicsText AddText()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsText(this);
		}

		public IGraphicsTorus AddTorus()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsTorus(this);
		}

		public IGraphicsArc AddArc()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsArc(this);
		}
		
		public IGraphicsCalloutLeaderLine AddCalloutLeaderLine()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsCalloutLeaderLine(this);
		}

		public IGraphicsTexturedQuad AddTexturedQuad()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsTexturedQuad(this);
		}

		public IGraphicsPolyCylinder AddPolyCylinder()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsPolyCylinder(this);
		}

		public IGraphicsSceneObject AddSceneObject()
		{
			if (!Active)
			{
				return null;
			}

			return new HOOPSGraphicsSceneObject(this);
		}

		/// <summary>
		/// Accepts only files whose extension is .hsf in any letter case. It imports into a new
		/// root segment, waits, and wraps that segment in a scene object. Returns null when the
		/// extension differs, the import throws, or the status is not Success.
		/// </summary>
		public IGraphicsSceneObject LoadSceneObjectFromFile(string file)
		{
			if (!Active)
			{
				return null;
			}

			if (Path.GetExtension(file).ToUpper() != ".HSF")
			{
				return null;
			}

			// HSF is currently the only supported scene format

			var root = Database.CreateRootSegment();
			var importOpts = new HPS.Stream.ImportOptionsKit();
			importOpts.SetSegment(root);
			var success = false;
			try
			{
				var importNotifier = HPS.Stream.File.Import(file, importOpts);
				importNotifier.Wait();
				if (importNotifier.Status() == IOResult.Success)
				{
					success = true;
				}
			}
			catch (Exception ex)
			{
				logger.Error(ID + ": exception while trying to load hsf file (" + file + "), " + ex.Message, ex);
			}

			if (!success)
			{
				return null;
			}

			return new HOOPSGraphicsSceneObject(this) {Data = root};
		}
		#endregion

		/// <summary>
		/// Converts each world point to inner-window coordinates through the base key path. Returns
		/// null while inactive and an empty sequence for null or empty input.
		/// </summary>
		public IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<NVector> worldPts)
		{
			if (!Active)
			{
				return null;
			}

			if (worldPts == null || !worldPts.Any())
			{
				return Enumerable.Empty<WindowPos>();
			}

			var keyPath = GetBaseKeyPath();

			var ret = new List<WindowPos>();
			foreach (var pt in worldPts)
			{
				var windowPt = new HPS.Point();
				var res = keyPath.ConvertCoordinate(Coordinate.Space.World, pt.GetHPSPoint(), Coordinate.Space.InnerWindow,
					out windowPt);
				ret.Add(windowPt.GetWindowPos());
			}

			return ret;
		}

		/// <summary>
		/// Maps inner-window coordinates to layout pixels with y flipped: x' = W·x/2 + W/2 and y' =
		/// -H·y/2 + H/2. For example, W=800, H=600 and (0.5, 0.5) give (600, 150). When both sizes
		/// are 0, the attach point's actual size is used.
		/// </summary>
		public IEnumerable<NPoint> ConvertWorldToUILayout(IEnumerable<NVector> worldPts, double layoutWidth = 0.0,
			double layoutHeight = 0.0)
		{
			if (!Active)
			{
				return null;
			}

			var ret = new List<NPoint>();
			var windowPts = ConvertWorldToWindow(worldPts);
			if (layoutWidth == 0.0 && layoutHeight == 0.0)
			{
				// use the hoops drawing area's width and height as the screen space dimension
				layoutWidth = Convert.ToSingle(_attachPoint.ActualWidth);
				layoutHeight = Convert.ToSingle(_attachPoint.ActualHeight);
			}

			foreach (var item in windowPts)
			{
				var np = new NPoint();
				var halfWidth = layoutWidth / 2.0;
				var halfHeight = layoutHeight / 2.0;
				np.x = (layoutWidth * item.x / 2) + halfWidth;
				np.y = (layoutHeight * item.y * -1.0 / 2) + halfHeight;

				ret.Add(np);
			}

			return ret;
		}

		/// <summary>
		/// Optionally moves the camera instantly to checkAtCameraState. It then unions the entity
		/// extents, skipping any narrower or shorter than 1e-14, with window-space points from
		/// GetPointsOnSphere for each distinct sphere of positive radius, and restores the camera.
		/// A final rectangle narrower or shorter than 1e-14 is returned as null.
		/// </summary>
		public WindowRect? ComputeExtent(IEnumerable<IGraphicsEntity> gfxEntities, IEnumerable<Sphere> spheres,
			CameraState checkAtCameraState = null)
		{
			if (!Active)
			{
				return null;
			}

			WindowRect? retVal = default;
			if (!gfxEntities.HasElements() && !spheres.HasElements())
			{
				return retVal;
			}

			CameraState curCam = null;
			if (checkAtCameraState != null)
			{
				// move camera to the supplied position, do this quickly
				curCam = GetCameraState();
				SetCameraState(checkAtCameraState, 0.0, null, false);
			}

			if (gfxEntities.HasElements())
			{
				foreach (var gfxEnt in gfxEntities)
				{
					if (gfxEnt is HOOPSGraphicsEntity ent)
					{
						var bb = ent.ComputeExtent();
						if (bb.right - bb.left < 0.00000000000001 || bb.top - bb.bottom < 0.00000000000001)
						{
							continue;
						}

						if (retVal == null)
						{
							retVal = new WindowRect
							{
								Top = bb.top,
								Right = bb.right,
								Bottom = bb.bottom,
								Left = bb.left
							};
						}
						else
						{
							var crv = retVal.GetValueOrDefault();
							var newRetVal = new WindowRect
							{
								Top = Math.Max(crv.Top, bb.top),
								Right = Math.Max(crv.Right, bb.right),
								Bottom = Math.Min(crv.Bottom, bb.bottom),
								Left = Math.Min(crv.Left, bb.left),
							};
							retVal = newRetVal;
						}
					}
				}
			}

			if (spheres.HasElements())
			{
				var finalWorldPts = spheres.Distinct().Where(s => s.Radius > 0.00000000000001)
					.SelectMany(s => HOOPSGraphicsSphere.GetPointsOnSphere(s, 5)).Select(pt => pt.GetHPSPoint());

				if (finalWorldPts.HasElements())
				{
					// get window coords for world coords
					var path = GetBaseKeyPath();

					foreach (var p in finalWorldPts)
					{
						if (path.ConvertCoordinate(Coordinate.Space.World, p, Coordinate.Space.Window,
							out var pt))
						{
							if (retVal == null)
							{
								retVal = new WindowRect
								{
									Top = pt.y,
									Right = pt.x,
									Bottom = pt.y,
									Left = pt.x
								};
							}
							else
							{
								var crv = retVal.GetValueOrDefault();
								var newRetVal = new WindowRect
								{
									Top = Math.Max(crv.Top, pt.y),
									Right = Math.Max(crv.Right, pt.x),
									Bottom = Math.Min(crv.Bottom, pt.y),
									Left = Math.Min(crv.Left, pt.x),
								};
								retVal = newRetVal;
							}
						}
					}
				}
			}

			if (curCam != null)
			{
				// restore previous camera
				SetCameraState(curCam, 0.0, null, false);
			}

			if (retVal != null)
			{
				// likely these conditions are due to the autoscale providing NaN and then we convert to an inverted rect...
				// In either case, we can't reliably tell exactly what the correct window position is. This is an approximation...
				var crv = retVal.GetValueOrDefault();
				if (crv.Right - crv.Left < 0.00000000000001 || crv.Top - crv.Bottom < 0.00000000000001)
				{
					retVal = null;
				}
			}

			return retVal;
		}

		public void UpdateForWindowSizeChanged(uint newWidth, uint newHeight)
		{
			if (!Active)
			{
				return;
			}
			// Hands the new pixel size to the control.
			_vizCtrl.HandleSizeChange(newWidth, newHeight);
		}

		/// <summary>
		/// Turns the container's generic event back into HOOPS types: it maps the action, rebuilds
		/// the modifier keys and pressed buttons from WPF state, and builds a MouseState on the
		/// trimmed operator key path. The state goes to each operator in list order. Enter events,
		/// and unknown actions mapped to Leave, build the state but call no operator. args must be
		/// WPF MouseEventArgs and loc a WPF Point, or the casts throw.
		/// </summary>
		public void HandleMouseEvent(object args, ModifierKeysType modifierKeys, object loc, MouseEventActionType eventAction)
		{
			if (!Active)
			{
				return;
			}

			if (!EnableOperators)
			{
				return;
			}

			var mouseArgs = (System.Windows.Input.MouseEventArgs) args;
			var point = (System.Windows.Point) loc;

			MouseEvent.Action act;
			Action<CustomOperatorBase, MouseState> action = null;
			switch (eventAction)
			{
				case MouseEventActionType.ButtonUp:
					act = MouseEvent.Action.ButtonUp;
					action = (op, ms) => op.OnMouseUp(ms);
					break;
				case MouseEventActionType.ButtonDown:
					act = MouseEvent.Action.ButtonDown;
					action = (op, ms) => op.OnMouseDown(ms);
					break;
				case MouseEventActionType.Move:
					act = MouseEvent.Action.Move;
					action = (op, ms) => op.OnMouseMove(ms);
					break;
				case MouseEventActionType.Scroll:
					act = MouseEvent.Action.Scroll;
					action = (op, ms) => op.OnMouseWheel(ms);
					break;
				case MouseEventActionType.Enter:
					// noop
					act = MouseEvent.Action.Enter;
					break;
				case MouseEventActionType.Leave:
					act = MouseEvent.Action.Leave;
					action = (op, ms) => op.OnMouseLeave(ms);
					break;
				default:
					act = MouseEvent.Action.Leave;
					action = null;
					break;
			}

			var modKeys = new ModifierKeys();
			if ((modifierKeys & ModifierKeysType.Shift) != 0)
			{
				modKeys.Shift(true);
			}

			if ((modifierKeys & ModifierKeysType.Control) != 0)
			{
				modKeys.Control(true);
			}

			if ((modifierKeys & ModifierKeysType.Alt) != 0)
			{
				modKeys.Alt(true);
			}

			var me = _vizCtrl.BuildMouseEvent(mouseArgs, modKeys, point, act);
			if (me == null)
			{
				return; // empty or unrecognized mouse button events, do nothing
			}

			var ms = new MouseState();
			// Uses the trimmed path from GetOperatorKeyPath, so operators see the same path shape
			// regardless of the callout leader keys.
			GetOperatorKeyPath().ShowKeys(out var trimmedKeyPath);
			var buttons = new MouseButtons();
			if (mouseArgs.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				buttons.Left(true);
			}

			if (mouseArgs.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				buttons.Middle(true);
			}

			if (mouseArgs.RightButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				buttons.Right(true);
			}

			ms.Set(trimmedKeyPath, me, me.Location, buttons, me.GetModifierKeys());
			foreach (var op in _operators)
			{
				action?.Invoke(op, ms);
			}
		}

		/// <summary>
		/// An async void handler. Each .hsf file is imported in turn on a worker thread into a new
		/// subsegment of the model, and a failed import deletes that subsegment. Other files are
		/// collected and passed to the container in a single call after every import has finished.
		/// Autoscale runs once if at least one HSF file loaded.
		/// </summary>
		private async void OnFilesDropped(object sender, MyFileDropEventArgs e)
		{
			if (!Active || e.Files == null)
			{
				return;
			}

			var numHSFFilesImported = 0;

			var filesToSendToContainer = new List<string>();

			foreach (var file in e.Files)
			{
				if (Path.GetExtension(file).ToUpper() == ".HSF")
				{
					// Get the user model and insert a subsection for this.
					var newChildKey = ModelKey.Subsegment();

					var importOptions = new Stream.ImportOptionsKit();
					// Set the segment as part of the import options so that the file is loaded into the new segment.
					importOptions.SetSegment(newChildKey);

					var hsfLoaded = false;
					await Task.Run(() =>
					{
						try
						{
							var importNotifier = Stream.File.Import(file, importOptions);
							importNotifier.Wait();
							if (importNotifier.Status() == IOResult.Success)
							{
								hsfLoaded = true;
							}
						}
						catch (HPS.IOException)
						{
						}
					});

					if (!hsfLoaded)
					{
						newChildKey.DeleteSafe();
					}
					else
					{
						numHSFFilesImported++;
					}
				}
				else
				{
					filesToSendToContainer.Add(file);
				}
			}

			if (filesToSendToContainer.Count > 0)
			{
				_container.OnGraphicsFilesDropped(filesToSendToContainer);
			}

			if (numHSFFilesImported > 0)
			{
				Autoscale();
			}
		}

		/// <summary>
		/// Forwards the new size to the container.
		/// </summary>
		private void OnWindowSizeChanged(object sender, MyWindowSizeChangedEventArgs e)
		{
			if (!Active)
			{
				return;
			}

			_container.OnWindowSizeChanged(e.NewWidth, e.NewHeight);
		}

		/// <summary>
		/// Last move event, cleared on Leave; DoMouseOverSelectionAtCurrentMousePos replays it.
		/// </summary>
		private MyMouseEventArgs _lastMouseMoveEventArgs;

		/// <summary>
		/// Translates the control's action and modifier keys into the application's types and
		/// forwards the event to the container; unknown actions are not forwarded.
		/// </summary>
		private void OnMouseEvent(object sender, MyMouseEventArgs e)
		{
			if (!Active)
			{
				return;
			}

			if (e.Action == MouseEvent.Action.Move)
			{
				_lastMouseMoveEventArgs = e;
			}
			else if (e.Action == MouseEvent.Action.Leave)
			{
				_lastMouseMoveEventArgs = null;
			}

			MouseEventActionType eventAction;
			switch (e.Action)
			{
				case MouseEvent.Action.ButtonUp:
					eventAction = MouseEventActionType.ButtonUp;
					break;
				case MouseEvent.Action.ButtonDown:
					eventAction = MouseEventActionType.ButtonDown;
					break;
				case MouseEvent.Action.Move:
					eventAction = MouseEventActionType.Move;
					break;
				case MouseEvent.Action.Scroll:
					eventAction = MouseEventActionType.Scroll;
					break;
				case MouseEvent.Action.Enter:
					eventAction = MouseEventActionType.Enter;
					break;
				case MouseEvent.Action.Leave:
					eventAction = MouseEventActionType.Leave;
					break;
				default:
					return; // unknown event action, do not forward to provider
			}

			var modKeys = ModifierKeysType.None;
			if (e.ModifierKeys.Shift())
			{
				modKeys |= ModifierKeysType.Shift;
			}

			if (e.ModifierKeys.Control())
			{
				modKeys |= ModifierKeysType.Control;
			}

			if (e.ModifierKeys.Alt())
			{
				modKeys |= ModifierKeysType.Alt;
			}

			_container.OnGraphicsMouseEvent(e.EventArgs, modKeys, e.EventLoc, eventAction);
		}

		/// <summary>
		/// Replays the last move event so that hover selection is evaluated again without the mouse
		/// moving; does nothing after the pointer has left.
		/// </summary>
		public void DoMouseOverSelectionAtCurrentMousePos()
		{
			if (_lastMouseMoveEventArgs == null)
			{
				return;
			}

			OnMouseEvent(_vizCtrl, _lastMouseMoveEventArgs);
		}

		public void UpdateForColorTheme()
		{
			if (!Active)
			{
				return;
			}

			// Passes the color theme change on to the FPS meter.
			_fpsMeter?.UpdateForColorTheme();
		}

		private void OnUpdateRequestEventFromSprocket(object sender, MyUpdateRequestEventArgs e)
		{
			if (!Active)
			{
				return;
			}

			// Passes the control's update request on to the container.
			_container.OnUpdateRequestedByProvider();
		}

		/// <summary>
		/// Re-sends the attach point's current size, rounded to nearest (812.6 becomes 813), to
		/// force the control to rebuild its surface; does nothing before layout.
		/// </summary>
		public void ForceHardRefresh()
		{
			if (!Active)
			{
				return;
			}
			if (_attachPoint.ActualWidth > 0.0 && _attachPoint.ActualHeight > 0.0)
			{
				var newWidth = (uint) (_attachPoint.ActualWidth + 0.5);
				var newHeight = (uint) (_attachPoint.ActualHeight + 0.5);
				_vizCtrl.HandleSizeChange(newWidth, newHeight);
				logger.Trace($"{ID}: forced hard refresh");
			}
		}

		public void SaveGraphicalCADEntitiesAsSceneObjects()
		{
			if (!Active)
			{
				return;
			}

			// Asks each CAD model entity to write itself out as HSF.
			DumpCADAsHSF();
		}

		/// <summary>
		/// Calls FindIthEntity with indexes 0, 1, 2 and so on until it returns null. Each call
		/// scans from the start, so n matches cost about n²/2 visits.
		/// </summary>
		private List<HOOPSGraphicsEntity> FindEntitiesByType(System.Type entityType)
		{
			if (!Active)
			{
				return null;
			}

			var retVal = new List<HOOPSGraphicsEntity>();
			var i = 0;
			while (true)
			{
				var nextEnt = FindIthEntity(entityType, i++);
				if (nextEnt == null)
				{
					break; // found last entity
				}

				retVal.Add(nextEnt);
			}

			return retVal;
		}

		/// <summary>
		/// Individual points are counted across every point list, point clouds and sets in their
		/// own registries, and other types by exact runtime type in LiveKeys, so subclasses do not
		/// match. The index counts matching items only; a negative index or one past the last match
		/// returns null.
		/// </summary>
		private HOOPSGraphicsEntity FindIthEntity(System.Type entityType, int i)
		{
			if (!Active)
			{
				return null;
			}

			if (i < 0)
			{
				return null;
			}

			var itemCount = 0;
			if (entityType == typeof(HOOPSGraphicsPoint))
			{
				foreach (var l in LivePoints.Values)
				{
					if (l is List<HOOPSGraphicsPoint> pts)
					{
						foreach (var pt in pts)
						{
							if (itemCount == i)
							{
								return pt;
							}

							itemCount++;
						}
					}
				}
			}
			else if (entityType == typeof(HOOPSGraphicsPointCloud))
			{
				foreach (var l in LivePoints.Values)
				{
					if (l is HOOPSGraphicsPointCloud pck)
					{
						if (itemCount == i)
						{
							return pck;
						}

						itemCount++;
					}
				}
			}
			else if (entityType == typeof(HOOPSGraphicsSet))
			{
				foreach (var s in LiveSets.Values)
				{
					if (s is HOOPSGraphicsSet sk)
					{
						if (itemCount == i)
						{
							return sk;
						}

						itemCount++;
					}
				}
			}
			else // everything else uses LiveKeys and typeof() == typeof()
			{
				foreach (var key in LiveKeys.Values)
				{
					if (key.GetType() == entityType)
					{
						if (itemCount == i)
						{
							return key;
						}

						itemCount++;
					}
				}
			}

			return null; // found last entity
		}

		#region logging stuff

		/// <summary>
		/// Shared logger for all instances, named after the class.
		/// </summary>
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(HOOPSGraphicsProvider));

		#endregion
    }
}
