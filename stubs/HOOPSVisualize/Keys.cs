// Stand-in for HOOPS Visualize (HPS): the database objects and keys. A key is a handle on a node of an in-memory
// segment tree; segments keep their name, children, geometry, includes and the attributes set on them. No drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace HPS
{
	/// <summary>The node a key handles: kept by the segment tree, shared by every key made from it.</summary>
	internal class Node
	{
		private static long nextId;
		public readonly IntPtr Id = new IntPtr(System.Threading.Interlocked.Increment(ref nextId));
		public HPS.Type Type;
		public string Name = "";
		public Node Owner;
		public bool Deleted;
		public readonly List<Node> Children = new List<Node>();
		public readonly Dictionary<string, object> Attributes = new Dictionary<string, object>();
		public object Data;
		public Node Target; // for includes
		public Node(HPS.Type type) { Type = type; }

		public T Get<T>(string name, T def = default(T)) => Attributes.TryGetValue(name, out var v) && v is T t ? t : def;
		public bool Show<T>(string name, out T value)
		{
			if (Attributes.TryGetValue(name, out var v) && v is T t) { value = t; return true; }
			value = default(T);
			return false;
		}
		public void Set(string name, object value) => Attributes[name] = value;
		public void Unset(string prefix)
		{
			foreach (var k in Attributes.Keys.Where(k => k == prefix || k.StartsWith(prefix + ".")).ToList())
				Attributes.Remove(k);
		}
		public void Delete()
		{
			Owner?.Children.Remove(this);
			Owner = null;
			Deleted = true;
			foreach (var c in Children.ToList()) c.Delete();
		}
		public IEnumerable<Node> Tree() => new[] { this }.Concat(Children.SelectMany(c => c.Tree()));
	}

	public class Object : IDisposable
	{
		internal Node node;
		public Object() { }
		internal Object(Node node) { this.node = node; }

		public static IntPtr ClassID<T>() => typeof(T).TypeHandle.Value;
		private static HandleRef getCPtr(Object obj, bool takeCMemoryOwn) => new HandleRef(obj, obj?.node?.Id ?? IntPtr.Zero);

		public virtual HPS.Type Type() => node == null || node.Deleted ? HPS.Type.None : node.Type;
		public virtual bool Empty() => Type() == HPS.Type.None;
		public IntPtr GetInstanceID() => node?.Id ?? IntPtr.Zero;
		public virtual void Reset() { node = null; }
		public virtual void Dispose() { }
		public bool Equals(Object other) => other != null && other.node == node;
		public override bool Equals(object obj) => obj is Object o && Equals(o);
		public override int GetHashCode() => node?.GetHashCode() ?? 0;
	}

	public class Key : Object
	{
		public Key() { }
		public Key(Key other) : base(other?.node) { }
		internal Key(Node node) : base(node) { }

		internal static T Wrap<T>(Node n) where T : Key, new() { var k = new T(); k.node = n; return k; }
		internal static Key Typed(Node n)
		{
			if (n == null) return new Key();
			switch (n.Type)
			{
				case HPS.Type.SegmentKey: return Wrap<SegmentKey>(n);
				case HPS.Type.WindowKey: return Wrap<WindowKey>(n);
				case HPS.Type.OffScreenWindowKey: return Wrap<OffScreenWindowKey>(n);
				case HPS.Type.IncludeKey: return Wrap<IncludeKey>(n);
				case HPS.Type.ShellKey: return Wrap<ShellKey>(n);
				case HPS.Type.LineKey: return Wrap<LineKey>(n);
				case HPS.Type.PolygonKey: return Wrap<PolygonKey>(n);
				case HPS.Type.TextKey: return Wrap<TextKey>(n);
				case HPS.Type.MarkerKey: return Wrap<MarkerKey>(n);
				case HPS.Type.CircleKey: return Wrap<CircleKey>(n);
				case HPS.Type.EllipseKey: return Wrap<EllipseKey>(n);
				case HPS.Type.SphereKey: return Wrap<SphereKey>(n);
				case HPS.Type.CylinderKey: return Wrap<CylinderKey>(n);
				case HPS.Type.CuttingSectionKey: return Wrap<CuttingSectionKey>(n);
				case HPS.Type.DistantLightKey: return Wrap<DistantLightKey>(n);
				default: return Wrap<GeometryKey>(n);
			}
		}

		public SegmentKey Up() => node?.Owner == null ? new SegmentKey() : Wrap<SegmentKey>(node.Owner);
		public SegmentKey Owner() => Up();
		public virtual void Delete() { node?.Delete(); }
		public void MoveTo(SegmentKey newOwner)
		{
			if (node == null || newOwner?.node == null) return;
			node.Owner?.Children.Remove(node);
			node.Owner = newOwner.node;
			newOwner.node.Children.Add(node);
		}
	}

	public class SegmentKey : Key
	{
		public SegmentKey() { }
		public SegmentKey(Key other) : base(other) { }
		internal SegmentKey(Node n) : base(n) { }

		internal T Add<T>(HPS.Type type, object data = null) where T : Key, new()
		{
			var n = new Node(type) { Owner = node, Data = data };
			node.Children.Add(n);
			return Wrap<T>(n);
		}

		public SegmentKey Subsegment(string name = "", bool createIfNotPresent = true)
		{
			if (!string.IsNullOrEmpty(name))
			{
				var found = node.Children.FirstOrDefault(c => c.Type == HPS.Type.SegmentKey && c.Name == name);
				if (found != null) return Wrap<SegmentKey>(found);
				if (!createIfNotPresent) return new SegmentKey();
			}
			var k = Add<SegmentKey>(HPS.Type.SegmentKey);
			k.node.Name = name ?? "";
			return k;
		}
		public string Name() => node?.Name;
		public SegmentKey SetName(string name) { node.Name = name; return this; }
		public SegmentKey Name(string name) => SetName(name);

		public IncludeKey IncludeSegment(SegmentKey segment)
		{
			var k = Add<IncludeKey>(HPS.Type.IncludeKey);
			k.node.Target = segment.node;
			return k;
		}
		public IncludeKey IncludeSegment(SegmentKey segment, ConditionalExpression condition)
		{
			var k = IncludeSegment(segment);
			k.node.Data = condition;
			return k;
		}

		public ulong ShowSubsegments() => (ulong)node.Children.Count(c => c.Type == HPS.Type.SegmentKey);
		public ulong ShowSubsegments(out SegmentKey[] subsegments)
		{
			subsegments = node.Children.Where(c => c.Type == HPS.Type.SegmentKey).Select(Wrap<SegmentKey>).ToArray();
			return (ulong)subsegments.Length;
		}
		public ulong ShowIncludes(out IncludeKey[] includes)
		{
			includes = node.Children.Where(c => c.Type == HPS.Type.IncludeKey).Select(Wrap<IncludeKey>).ToArray();
			return (ulong)includes.Length;
		}
		public ulong ShowIncluders(out IncludeKey[] includers)
		{
			var root = node; while (root.Owner != null) root = root.Owner;
			includers = Database.AllRoots().SelectMany(r => r.Tree()).Where(n => n.Type == HPS.Type.IncludeKey && n.Target == node && !n.Deleted).Select(Wrap<IncludeKey>).ToArray();
			return (ulong)includers.Length;
		}
		public ulong ShowIncluders(out SegmentKey[] includers)
		{
			ShowIncluders(out IncludeKey[] keys);
			includers = keys.Select(k => k.Up()).ToArray();
			return (ulong)includers.Length;
		}
		public ulong ShowIncluders(out KeyPath[] includers)
		{
			ShowIncluders(out IncludeKey[] keys);
			includers = keys.Select(k => new KeyPath(new Key[] { k })).ToArray();
			return (ulong)includers.Length;
		}

		public void Flush() => Flush(Search.Type.Everything, Search.Space.SegmentOnly);
		/// <summary>
		/// The space argument is ignored, so only the segment's direct children are flushed, unlike
		/// HOOPS Visualize, where a search space that takes in subsegments flushes matching items
		/// in them too.
		/// </summary>
		public void Flush(Search.Type type, Search.Space space = Search.Space.SegmentOnly)
		{
			foreach (var c in node.Children.ToList())
			{
				if (type == Search.Type.Everything || type == Search.Type.Geometry && c.Type != HPS.Type.SegmentKey && c.Type != HPS.Type.IncludeKey || Search.Matches(type, c.Type))
					c.Delete();
			}
			if (type == Search.Type.Everything) node.Attributes.Clear();
		}
		public void Flush(Search.Type[] types, Search.Space space = Search.Space.SegmentOnly) { foreach (var t in types) Flush(t, space); }

		public ulong Find(Search.Type[] types, Search.Space space, out SearchResults results) => Find(new SearchOptionsKit().SetCriteria(types).SetSearchSpace(space), out results);
		public ulong Find(Search.Type type, Search.Space space, out SearchResults results) => Find(new SearchOptionsKit().SetCriteria(type).SetSearchSpace(space), out results);
		public ulong Find(SearchOptionsKit options, out SearchResults results)
		{
			IEnumerable<Node> pool = options.Space == Search.Space.SegmentOnly ? node.Children : node.Children.SelectMany(c => c.Tree());
			var found = pool.Where(c => !c.Deleted && options.Criteria.Any(t => Search.Matches(t, c.Type))).Select(Typed).ToList();
			results = new SearchResults(found);
			return (ulong)found.Count;
		}

		public SegmentKey SetCamera(CameraKit camera) { node.Set("Camera", new CameraKit(camera)); return this; }
		public bool ShowCamera(out CameraKit camera)
		{
			var ok = node.Show("Camera", out CameraKit c);
			camera = ok ? new CameraKit(c) : new CameraKit();
			return ok;
		}

		public SegmentKey SetCondition(string condition) => SetConditions(new[] { condition });
		public SegmentKey SetConditions(string[] conditions) { node.Set("Conditions", conditions.ToArray()); return this; }
		public SegmentKey UnsetCondition(string condition) { var c = node.Get("Conditions", new string[0]).Where(x => x != condition).ToArray(); node.Set("Conditions", c); return this; }
		public bool ShowConditions(out string[] conditions)
		{
			conditions = node.Get("Conditions", new string[0]);
			return conditions.Length > 0;
		}

		public bool ShowBounding(out BoundingKit bounding) { bounding = Bounds.Compute(node); return true; }
		public SegmentKey SetBounding(BoundingKit bounding) { node.Set("Bounding", bounding); return this; }

		public SegmentKey SetVisibility(VisibilityKit kit) { kit.ApplyTo(node); return this; }
		public bool ShowVisibility(out VisibilityKit kit)
		{
			kit = new VisibilityKit();
			foreach (var kv in node.Attributes.Where(a => a.Key.StartsWith("Visibility.")).ToList()) kit.v[kv.Key.Substring(11)] = kv.Value;
			return true;
		}

		public ShellKey InsertShell(ShellKit kit) => Add<ShellKey>(HPS.Type.ShellKey, new ShellKit(kit));
		public ShellKey InsertShell(Point[] points, int[] faceList) => InsertShell(new ShellKit().SetPoints(points).SetFacelist(faceList));
		/// <summary>
		/// Both counts are ignored here and the whole arrays are used, unlike HOOPS Visualize,
		/// where the counts limit how many points and face-list entries are read.
		/// </summary>
		public ShellKey InsertShell(ulong pointCount, Point[] points, ulong faceListCount, int[] faceList) => InsertShell(points, faceList);
		public LineKey InsertLine(LineKit kit) => Add<LineKey>(HPS.Type.LineKey, new LineKit(kit));
		public LineKey InsertLine(Point p1, Point p2) => InsertLine(new LineKit().SetPoints(new[] { p1, p2 }));
		public LineKey InsertLine(Point[] points) => InsertLine(new LineKit().SetPoints(points));
		public LineKey InsertLine(ulong count, Point[] points) => InsertLine(points.Take((int)count).ToArray());
		public PolygonKey InsertPolygon(PolygonKit kit) => Add<PolygonKey>(HPS.Type.PolygonKey, new PolygonKit(kit));
		public PolygonKey InsertPolygon(Point[] points) => InsertPolygon(new PolygonKit().SetPoints(points));
		public PolygonKey InsertPolygon(ulong count, Point[] points) => InsertPolygon(points.Take((int)count).ToArray());
		public TextKey InsertText(TextKit kit) => Add<TextKey>(HPS.Type.TextKey, new TextKit(kit));
		public TextKey InsertText(Point position, string text) => InsertText(new TextKit().SetPosition(position).SetText(text));
		public MarkerKey InsertMarker(Point point) => Add<MarkerKey>(HPS.Type.MarkerKey, new MarkerKit().SetPoint(point));
		public MarkerKey InsertMarker(MarkerKit kit) => Add<MarkerKey>(HPS.Type.MarkerKey, kit);
		public CircleKey InsertCircle(CircleKit kit) => Add<CircleKey>(HPS.Type.CircleKey, new CircleKit(kit));
		public CircleKey InsertCircle(Point center, float radius, Vector normal) => InsertCircle(new CircleKit().SetCenter(center).SetRadius(radius).SetNormal(normal));
		public EllipseKey InsertEllipse(EllipseKit kit) => Add<EllipseKey>(HPS.Type.EllipseKey, new EllipseKit(kit));
		public EllipseKey InsertEllipse(Point center, Point major, Point minor) => InsertEllipse(new EllipseKit().SetCenter(center).SetMajor(major).SetMinor(minor));
		public SphereKey InsertSphere(SphereKit kit) => Add<SphereKey>(HPS.Type.SphereKey, new SphereKit(kit));
		public SphereKey InsertSphere(Point center, float radius) => InsertSphere(new SphereKit().SetCenter(center).SetRadius(radius));
		public CylinderKey InsertCylinder(CylinderKit kit) => Add<CylinderKey>(HPS.Type.CylinderKey, new CylinderKit(kit));
		public CylinderKey InsertCylinder(Point p1, Point p2, float radius, Cylinder.Capping caps = Cylinder.Capping.Both) => InsertCylinder(new CylinderKit().SetPoints(new[] { p1, p2 }).SetRadii(new[] { radius, radius }).SetCaps(caps));
		public CylinderKey InsertCylinder(Point[] points, float[] radii, Cylinder.Capping caps = Cylinder.Capping.Both) => InsertCylinder(new CylinderKit().SetPoints(points).SetRadii(radii).SetCaps(caps));
		public CuttingSectionKey InsertCuttingSection(CuttingSectionKit kit) => Add<CuttingSectionKey>(HPS.Type.CuttingSectionKey, kit);
		public CuttingSectionKey InsertCuttingSection(Plane plane) => InsertCuttingSection(new CuttingSectionKit().SetPlanes(new[] { plane }));
		public CuttingSectionKey InsertCuttingSection(Plane[] planes) => InsertCuttingSection(new CuttingSectionKit().SetPlanes(planes));
		public DistantLightKey InsertDistantLight(DistantLightKit kit) => Add<DistantLightKey>(HPS.Type.DistantLightKey, kit);
		public DistantLightKey InsertDistantLight(Vector direction) => InsertDistantLight(new DistantLightKit().SetDirection(direction));

		public VisibilityControl GetVisibilityControl() => new VisibilityControl(this);
		public MaterialMappingControl GetMaterialMappingControl() => new MaterialMappingControl(this);
		public AttributeLockControl GetAttributeLockControl() => new AttributeLockControl(this);
		public DrawingAttributeControl GetDrawingAttributeControl() => new DrawingAttributeControl(this);
		public CameraControl GetCameraControl() => new CameraControl(this);
		public PortfolioControl GetPortfolioControl() => new PortfolioControl(this);
		public SubwindowControl GetSubwindowControl() => new SubwindowControl(this);
		public ModellingMatrixControl GetModellingMatrixControl() => new ModellingMatrixControl(this);
		public PostProcessEffectsControl GetPostProcessEffectsControl() => new PostProcessEffectsControl(this);
		public LineAttributeControl GetLineAttributeControl() => new LineAttributeControl(this);
		public HiddenLineAttributeControl GetHiddenLineAttributeControl() => new HiddenLineAttributeControl(this);
		public CuttingSectionAttributeControl GetCuttingSectionAttributeControl() => new CuttingSectionAttributeControl(this);
		public PerformanceControl GetPerformanceControl() => new PerformanceControl(this);
		public HighlightControl GetHighlightControl() => new HighlightControl(this);
		public MarkerAttributeControl GetMarkerAttributeControl() => new MarkerAttributeControl(this);
		public StyleControl GetStyleControl() => new StyleControl(this);
		public VisualEffectsControl GetVisualEffectsControl() => new VisualEffectsControl(this);
		public TransparencyControl GetTransparencyControl() => new TransparencyControl(this);
		public CullingControl GetCullingControl() => new CullingControl(this);
		public ConditionControl GetConditionControl() => new ConditionControl(this);
		public EdgeAttributeControl GetEdgeAttributeControl() => new EdgeAttributeControl(this);
		public TextAttributeControl GetTextAttributeControl() => new TextAttributeControl(this);
		public BoundingControl GetBoundingControl() => new BoundingControl(this);
	}

	public class WindowKey : SegmentKey
	{
		public WindowKey() { }
		public WindowKey(Key other) : base(other) { }
		public SelectionControl GetSelectionControl() => new SelectionControl(this);
		public bool ShowPostProcessEffects(out PostProcessEffectsKit kit) { kit = new PostProcessEffectsKit(node); return true; }
		public WindowInfoControl GetWindowInfoControl() => new WindowInfoControl(this);
		public DebuggingControl GetDebuggingControl() => new DebuggingControl(this);
		public WindowOptionsControl GetWindowOptionsControl() => new WindowOptionsControl(this);
		public HighlightControl GetHighlightControl(bool window) => new HighlightControl(this);
		/// <summary>
		/// Update has an empty body here, so nothing is drawn or redrawn and both arguments are
		/// ignored, unlike HOOPS Visualize, where it renders the window's scene.
		/// </summary>
		public void Update(Window.UpdateType type = Window.UpdateType.Default, double time = -1) { }
		/// <summary>
		/// No update is started, so the returned notifier is not tied to any rendering, unlike
		/// HOOPS Visualize, where the notifier tracks the update this call begins.
		/// </summary>
		public UpdateNotifier UpdateWithNotifier(Window.UpdateType type = Window.UpdateType.Default, double time = -1) => new UpdateNotifier();
		/// <summary>
		/// The type argument is ignored and the handler is only stored as an attribute on the
		/// segment, unlike HOOPS Visualize, which registers the handler for the given event type.
		/// </summary>
		public WindowKey SetDriverEventHandler(DriverEventHandler handler, IntPtr type) { node.Set("DriverEventHandler", handler); return this; }
		public bool ConvertCoordinate(Coordinate.Space inSpace, Point inPoint, Coordinate.Space outSpace, out Point outPoint) => new KeyPath(new Key[] { this }).ConvertCoordinate(inSpace, inPoint, outSpace, out outPoint);
	}

	public class OffScreenWindowKey : WindowKey
	{
		public OffScreenWindowKey() { }
		public OffScreenWindowKey(Key other) : base(other) { }
		public OffScreenWindowOptionsControl GetWindowOptionsControl(bool offscreen) => new OffScreenWindowOptionsControl(this);
	}

	public class IncludeKey : Key
	{
		public IncludeKey() { }
		public IncludeKey(Key other) : base(other) { }
		public SegmentKey GetTarget() => node?.Target == null ? new SegmentKey() : Wrap<SegmentKey>(node.Target);
		public IncludeKey SetCondition(ConditionalExpression condition) { node.Data = condition; return this; }
	}

	public class PortfolioKey : Key
	{
		public PortfolioKey() { }
		public PortfolioKey(Key other) : base(other) { }
		internal Dictionary<string, Definition> Defs => node.Get<Dictionary<string, Definition>>("Defs") ?? (Dictionary<string, Definition>)(node.Attributes["Defs"] = new Dictionary<string, Definition>());

		private T Define<T>(string name, object source) where T : Definition, new()
		{
			var d = new T { name = name, source = source, portfolio = this };
			Defs[typeof(T).Name + ":" + name] = d;
			return d;
		}
		private T[] All<T>() where T : Definition => Defs.Values.OfType<T>().ToArray();

		public GlyphDefinition DefineGlyph(string name, GlyphKit kit) => Define<GlyphDefinition>(name, kit);
		public LinePatternDefinition DefineLinePattern(string name, LinePatternKit kit) => Define<LinePatternDefinition>(name, kit);
		public ImageDefinition DefineImage(string name, ImageKit kit) => Define<ImageDefinition>(name, kit);
		public TextureDefinition DefineTexture(string name, ImageDefinition image) => Define<TextureDefinition>(name, image);
		/// <summary>
		/// The options kit is ignored here, so the Show method of TextureDefinition always hands
		/// back a new default options kit, unlike HOOPS Visualize, which keeps the options given at
		/// definition.
		/// </summary>
		public TextureDefinition DefineTexture(string name, ImageDefinition image, TextureOptionsKit options) => Define<TextureDefinition>(name, image);
		public NamedStyleDefinition DefineNamedStyle(string name, SegmentKey style) => Define<NamedStyleDefinition>(name, style);

		public bool ShowAllGlyphDefinitions(out GlyphDefinition[] defs) { defs = All<GlyphDefinition>(); return defs.Length > 0; }
		public bool ShowAllLinePatternDefinitions(out LinePatternDefinition[] defs) { defs = All<LinePatternDefinition>(); return defs.Length > 0; }
		public bool ShowAllImageDefinitions(out ImageDefinition[] defs) { defs = All<ImageDefinition>(); return defs.Length > 0; }
		public bool ShowAllCubeMapDefinitions(out CubeMapDefinition[] defs) { defs = All<CubeMapDefinition>(); return defs.Length > 0; }
		public bool ShowGlyphDefinition(string name, out GlyphDefinition def) { def = All<GlyphDefinition>().FirstOrDefault(d => d.name == name); return def != null; }
		public bool ShowNamedStyleDefinition(string name, out NamedStyleDefinition def) { def = All<NamedStyleDefinition>().FirstOrDefault(d => d.name == name); return def != null; }
	}

	public class Definition : Object
	{
		internal string name;
		internal object source;
		internal PortfolioKey portfolio;
		public Definition() : base(new Node(HPS.Type.GenericKey)) { }
		public string Name() => name;
		public PortfolioKey Owner() => portfolio;
	}
	public class GlyphDefinition : Definition { public void Show(out GlyphKit kit) { kit = source as GlyphKit ?? new GlyphKit(); } }
	public class LinePatternDefinition : Definition { public void Show(out LinePatternKit kit) { kit = source as LinePatternKit ?? new LinePatternKit(); } }
	public class ImageDefinition : Definition { public void Show(out ImageKit kit) { kit = source as ImageKit ?? new ImageKit(); } }
	public class TextureDefinition : Definition { public void Show(out ImageDefinition image, out TextureOptionsKit options) { image = source as ImageDefinition; options = new TextureOptionsKit(); } }
	public class CubeMapDefinition : Definition { public void ShowOptions(out TextureOptionsKit options) { options = new TextureOptionsKit(); } }
	public class NamedStyleDefinition : Definition { public SegmentKey GetSource() => source as SegmentKey ?? new SegmentKey(); }

	public class KeyPath : Object
	{
		internal readonly List<Key> keys = new List<Key>();
		public KeyPath() { }
		public KeyPath(Key[] keys) { if (keys != null) this.keys.AddRange(keys); }
		public KeyPath(KeyPath other) { if (other != null) keys.AddRange(other.keys); }
		public KeyPath(List<Key> keys) { this.keys.AddRange(keys); }
		public override HPS.Type Type() => keys.Count == 0 ? HPS.Type.None : HPS.Type.GenericKey;
		public KeyPath Append(Key key) { keys.Add(key); return this; }
		public KeyPath Append(KeyPath path) { keys.AddRange(path.keys); return this; }
		public bool ShowKeys(out Key[] outKeys) { outKeys = keys.ToArray(); return outKeys.Length > 0; }
		public ulong Size() => (ulong)keys.Count;
		public Key Front() => keys.FirstOrDefault() ?? new Key();
		public Key Back() => keys.LastOrDefault() ?? new Key();

		/// <summary>The net modelling matrix: the product of the segment matrices from the leaf to the root.</summary>
		public bool ShowNetModellingMatrix(out MatrixKit matrix)
		{
			matrix = new MatrixKit();
			foreach (var seg in Segments())
			{
				if (seg.Show("ModellingMatrix", out float[] m))
					matrix = new MatrixKit(m).Multiply(matrix);
			}
			return true;
		}
		public bool ShowNetCamera(out CameraKit camera)
		{
			foreach (var seg in Segments().Reverse())
				if (seg.Show("Camera", out CameraKit c)) { camera = new CameraKit(c); return true; }
			camera = new CameraKit();
			return false;
		}
		public bool ShowNetBounding(out BoundingKit bounding) { bounding = Bounds.Compute(keys.FirstOrDefault()?.node); return true; }
		/// <summary>
		/// The ignoreExclusions flag is ignored and the same bounding as the one-argument overload
		/// is returned, unlike HOOPS Visualize, where the flag decides whether excluded items
		/// count.
		/// </summary>
		public bool ShowNetBounding(bool ignoreExclusions, out BoundingKit bounding) => ShowNetBounding(out bounding);
		/// <summary>
		/// Always reports right-handed here, whatever handedness is set along the path, unlike
		/// HOOPS Visualize, which reports the net handedness the path's segments give.
		/// </summary>
		public bool ShowWorldHandedness(out Drawing.Handedness handedness) { handedness = Drawing.Handedness.Right; return true; }
		/// <summary>
		/// Always gives an empty array and false here, unlike HOOPS Visualize, which returns the
		/// shell's net face normals for the requested range.
		/// </summary>
		public bool ShowNetFaceNormalsByRange(ulong start, long count, out Vector[] normals) { normals = new Vector[0]; return false; }

		public bool ComputeExtent(out Rectangle extent)
		{
			var b = Bounds.Compute(keys.FirstOrDefault()?.node);
			b.ShowVolume(out SimpleSphere s, out SimpleCuboid c);
			ConvertCoordinate(Coordinate.Space.World, c.min, Coordinate.Space.Window, out Point a);
			ConvertCoordinate(Coordinate.Space.World, c.max, Coordinate.Space.Window, out Point z);
			extent = new Rectangle(Math.Min(a.x, z.x), Math.Max(a.x, z.x), Math.Min(a.y, z.y), Math.Max(a.y, z.y));
			return true;
		}

		/// <summary>
		/// World and window coordinates are joined through the nearest camera on the path: window = the
		/// camera's orthographic projection of the world onto [-1,1]; other spaces pass the point through.
		/// </summary>
		public bool ConvertCoordinate(Coordinate.Space inSpace, Point inPoint, Coordinate.Space outSpace, out Point outPoint)
		{
			ShowNetCamera(out CameraKit cam);
			outPoint = inPoint;
			if (IsWorld(inSpace) && IsWindow(outSpace)) outPoint = cam.WorldToWindow(inPoint);
			else if (IsWindow(inSpace) && IsWorld(outSpace)) outPoint = cam.WindowToWorld(inPoint);
			return true;
		}
		public bool ConvertCoordinate(Coordinate.Space inSpace, Point[] inPoints, Coordinate.Space outSpace, out Point[] outPoints)
		{
			outPoints = new Point[inPoints.Length];
			for (int i = 0; i < inPoints.Length; i++) ConvertCoordinate(inSpace, inPoints[i], outSpace, out outPoints[i]);
			return true;
		}
		private static bool IsWorld(Coordinate.Space s) => s == Coordinate.Space.World || s == Coordinate.Space.Object || s == Coordinate.Space.Local;
		private static bool IsWindow(Coordinate.Space s) => s == Coordinate.Space.Window || s == Coordinate.Space.InnerWindow || s == Coordinate.Space.Normalized || s == Coordinate.Space.Clip || s == Coordinate.Space.Screen;

		private IEnumerable<Node> Segments()
		{
			var leaf = keys.FirstOrDefault()?.node;
			var seen = new HashSet<Node>();
			for (var n = leaf; n != null; n = n.Owner) { seen.Add(n); yield return n; }
			foreach (var k in keys.Skip(1))
				for (var n = k.node; n != null; n = n.Owner)
					if (seen.Add(n)) yield return n;
		}
	}

	public class ConditionalExpression : Object
	{
		public readonly string expression;
		public ConditionalExpression() { }
		public ConditionalExpression(string condition) { expression = condition; }
		public static ConditionalExpression NOT(ConditionalExpression c) => new ConditionalExpression("!" + c.expression);
		public static implicit operator ConditionalExpression(string s) => new ConditionalExpression(s);
	}
}
