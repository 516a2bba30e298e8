// Stand-in for HOOPS Visualize (HPS) and its Sprockets: world, database, canvas/layout/view/model, operators,
// mouse input, events, selection and search results. Keys and settings are kept; nothing is drawn, and a
// selection finds nothing since no picture exists to pick from.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HPS
{
	public class World : Object
	{
		private string exchangeDir, materialDir, fontDir = "", driverConfig = "", publishDir, parasolidSchemaDir, parasolidBodyshopDir;
		/// <summary>
		/// The engine's licence check stays in force: the stand-in holds no key and validates none,
		/// so it refuses every key, as the engine does for one it cannot validate.
		/// </summary>
		public World(string license) { throw new InvalidOperationException("The Visualize licence key could not be verified."); }
		public World SetExchangeLibraryDirectory(string dir) { exchangeDir = dir; return this; }
		public bool ShowExchangeLibraryDirectory(out string dir) { dir = exchangeDir; return dir != null; }
		public bool ShowMaterialLibraryDirectory(out string dir) { dir = materialDir; return dir != null; }
		public bool ShowFontDirectories(out string[] dirs) { dirs = new[] { fontDir }; return true; }
		public bool ShowDriverConfigFile(out string file) { file = driverConfig; return true; }
		public bool ShowPublishResourceDirectory(out string dir) { dir = publishDir; return dir != null; }
		public bool ShowParasolidSchemaDirectory(out string dir) { dir = parasolidSchemaDir; return dir != null; }
		public bool ShowParasolidBodyshopDirectory(out string dir) { dir = parasolidBodyshopDir; return dir != null; }
		public override void Dispose() { node = null; }
	}

	public static class Database
	{
		private static readonly List<Node> roots = new List<Node>();
		private static readonly List<Node> portfolios = new List<Node>();
		private static readonly EventDispatcher dispatcher = new EventDispatcher();
		internal static IEnumerable<Node> AllRoots() { lock (roots) return roots.Where(r => !r.Deleted).ToList(); }

		public static SegmentKey CreateRootSegment() { var n = new Node(HPS.Type.SegmentKey); lock (roots) roots.Add(n); return Key.Wrap<SegmentKey>(n); }
		public static PortfolioKey CreatePortfolio() { var n = new Node(HPS.Type.PortfolioKey); lock (portfolios) portfolios.Add(n); return Key.Wrap<PortfolioKey>(n); }
		public static OffScreenWindowKey CreateOffScreenWindow(uint width, uint height, OffScreenWindowOptionsKit options = null)
		{
			var n = new Node(HPS.Type.OffScreenWindowKey);
			n.Set("Width", width); n.Set("Height", height);
			lock (roots) roots.Add(n);
			return Key.Wrap<OffScreenWindowKey>(n);
		}
		public static SegmentKey[] GetRootSegments() => AllRoots().Where(r => r.Type == HPS.Type.SegmentKey).Select(Key.Wrap<SegmentKey>).ToArray();
		public static WindowKey[] GetWindowKeys() => AllRoots().Where(r => r.Type == HPS.Type.WindowKey || r.Type == HPS.Type.OffScreenWindowKey).Select(Key.Wrap<WindowKey>).ToArray();
		public static PortfolioKey[] GetPortfolios() { lock (portfolios) return portfolios.Where(p => !p.Deleted).Select(Key.Wrap<PortfolioKey>).ToArray(); }
		public static EventDispatcher GetEventDispatcher() => dispatcher;
		/// <summary>
		/// Always false in this stub; HPS reports whether the driver can actually be used.
		/// </summary>
		public static bool IsDriverAvailable(Window.Driver driver) => false;
		public static void RelinquishMemory() { lock (roots) roots.RemoveAll(r => r.Deleted); }
	}

	public class Event : Object
	{
		public Event() { }
		public Event(Event other) { if (other != null) { node = other.node; Payload = other.Payload; } }
		internal object Payload;
	}

	public class ErrorEvent : Event
	{
		public string message = "";
		public int code;
		public ErrorEvent() { }
		public ErrorEvent(Event e) : base(e) { if (e is ErrorEvent x || e?.Payload is ErrorEvent) { var s = e as ErrorEvent ?? (ErrorEvent)e.Payload; message = s.message; code = s.code; } }
	}
	public class WarningEvent : Event
	{
		public string message = "";
		public int code;
		public WarningEvent() { }
		public WarningEvent(Event e) : base(e) { var s = e as WarningEvent ?? e?.Payload as WarningEvent; if (s != null) { message = s.message; code = s.code; } }
	}
	public class InformationEvent : Event
	{
		public string message = "";
		public int code;
		public InformationEvent() { }
		public InformationEvent(Event e) : base(e) { var s = e as InformationEvent ?? e?.Payload as InformationEvent; if (s != null) { message = s.message; code = s.code; } }
	}

	public class EventHandler : Object
	{
		public enum HandleResult { Handled, NotHandled }
		public virtual HandleResult Handle(Event in_event) => HandleResult.NotHandled;
		public void Shutdown() { Database.GetEventDispatcher().UnsubscribeAll(this); }
	}

	/// <summary>Hands each injected event to the handlers subscribed to its class.</summary>
	public class EventDispatcher : Object
	{
		private readonly List<Tuple<EventHandler, IntPtr>> subs = new List<Tuple<EventHandler, IntPtr>>();
		private bool shutdown;
		public void Subscribe(EventHandler handler, IntPtr type) { lock (subs) subs.Add(Tuple.Create(handler, type)); }
		public void UnsubscribeAll(EventHandler handler) { lock (subs) subs.RemoveAll(s => s.Item1 == handler); }
		/// <summary>
		/// Handlers run at once on the calling thread, and only those registered for the event's
		/// exact runtime type; HPS queues injected events and dispatches them on its own thread.
		/// </summary>
		public void InjectEvent(Event e)
		{
			if (shutdown) return;
			List<EventHandler> targets;
			lock (subs) targets = subs.Where(s => s.Item2 == e.GetType().TypeHandle.Value).Select(s => s.Item1).ToList();
			foreach (var h in targets) h.Handle(e);
		}
		public void Shutdown() { shutdown = true; }
	}

	public class DriverEvent : Event
	{
		public IntPtr GetSurface(int index) => IntPtr.Zero;
	}
	public class FinishPictureEvent : DriverEvent
	{
		public FinishPictureEvent() { }
		public FinishPictureEvent(Event e) : base() { }
		public IntPtr GetSurface() => IntPtr.Zero;
	}
	public class DriverEventHandler : Object
	{
		public virtual void Handle(DriverEvent in_event) { }
	}

	public class UpdateNotifier : Object
	{
		/// <summary>
		/// Wait returns at once and Status always reports Completed because no update runs; in HPS,
		/// Wait blocks until the update finishes.
		/// </summary>
		public void Wait() { }
		public Window.UpdateStatus Status() => Window.UpdateStatus.Completed;
	}

	public class Sprocket : Object { }

	/// <summary>The key path from a model through its view, layout and canvas window.</summary>
	public class SprocketPath : Object
	{
		private readonly Model model; private readonly View view; private readonly Layout layout; private readonly Canvas canvas;
		public SprocketPath(Canvas canvas) : this(canvas?.GetFrontView()?.GetAttachedModel(), canvas?.GetFrontView(), canvas?.GetAttachedLayout(), canvas) { }
		public SprocketPath(Model model, View view, Layout layout, Canvas canvas) { this.model = model; this.view = view; this.layout = layout; this.canvas = canvas; }
		public KeyPath GetKeyPath()
		{
			var keys = new List<Key>();
			if (model?.seg != null) keys.Add(model.GetSegmentKey());
			if (view != null) keys.Add(view.GetSegmentKey());
			if (layout != null) keys.Add(layout.GetSegmentKey());
			if (canvas?.window != null) keys.Add(canvas.GetWindowKey());
			return new KeyPath(keys.ToArray());
		}
	}

	public class Canvas : Sprocket
	{
		internal WindowKey window;
		internal Layout layout;
		internal float frameRate;
		public Canvas() { }
		internal Canvas(WindowKey window, string name) { this.window = window; node = new Node(HPS.Type.GenericKey) { Name = name }; }
		public WindowKey GetWindowKey() => window;
		public Layout GetAttachedLayout() => layout;
		public View GetFrontView() => layout?.view;
		public void AttachLayout(Layout l) { layout = l; window.node.Children.Add(l.seg.node); l.seg.node.Owner = window.node; }
		public void AttachViewAsLayout(View v) { var l = Factory.CreateLayout(); l.AttachViewFront(v); AttachLayout(l); }
		public void Update(Window.UpdateType type = Window.UpdateType.Default, double time = -1) { }
		public UpdateNotifier UpdateWithNotifier(Window.UpdateType type = Window.UpdateType.Default, double time = -1) => new UpdateNotifier();
		public Canvas SetFrameRate(float rate) { frameRate = rate; return this; }
		public string GetName() => node?.Name;
		public override void Dispose() { }
		public void Delete() { window?.Delete(); }
	}

	public class Layout : Sprocket
	{
		internal readonly SegmentKey seg = Database.CreateRootSegment();
		internal View view;
		public void AttachViewFront(View v) { view = v; seg.IncludeSegment(v.GetSegmentKey()); }
		public View GetFrontView() => view;
		public SegmentKey GetSegmentKey() => seg;
		public void Delete() { seg.Delete(); }
	}

	public class View : Sprocket
	{
		internal readonly SegmentKey seg;
		internal Model model;
		internal readonly OperatorControl operators;
		internal readonly AxisTriadControl triad;
		internal Rendering.Mode mode = Rendering.Mode.Gouraud;
		internal View(string name)
		{
			seg = Database.CreateRootSegment();
			seg.SetName(name);
			seg.SetCamera(new CameraKit());
			operators = new OperatorControl(this);
			triad = new AxisTriadControl(seg.Subsegment("AxisTriad"));
		}
		public SegmentKey GetSegmentKey() => seg;
		public PortfolioKey GetPortfolioKey() => seg.node.Get<PortfolioKey>("Portfolio") ?? (PortfolioKey)(seg.node.Attributes["Portfolio"] = Database.CreatePortfolio());
		public void AttachModel(Model m)
		{
			model = m;
			foreach (var inc in seg.node.Children.Where(c => c.Type == HPS.Type.IncludeKey && c.Data as string == "model").ToList()) inc.Delete();
			seg.IncludeSegment(m.GetSegmentKey()).node.Data = "model";
		}
		public Model GetAttachedModel() => model ?? new Model();
		public OperatorControl GetOperatorControl() => operators;
		public AxisTriadControl GetAxisTriadControl() => triad;
		public View SetRenderingMode(Rendering.Mode m) { mode = m; return this; }
		public void Update() { }
		public UpdateNotifier UpdateWithNotifier() => new UpdateNotifier();

		/// <summary>Sets the camera to frame the model's bounds.</summary>
		public View FitWorld() => FitWorld(model?.GetSegmentKey() ?? seg);
		public View FitWorld(SegmentKey segment)
		{
			Bounds.Compute(segment.node).ShowVolume(out SimpleSphere s, out SimpleCuboid c);
			seg.ShowCamera(out CameraKit cam);
			if (s != null && s.radius > 0)
			{
				cam.ShowPosition(out Point p); cam.ShowTarget(out Point t);
				var dir = p - t; if (dir.Length() == 0) dir = new Vector(0, 0, 1); dir.Normalize();
				cam.SetTarget(s.center).SetPosition(s.center + dir * (s.radius * 5)).SetField(s.radius * 2, s.radius * 2);
				seg.SetCamera(cam);
			}
			return this;
		}
		public View FitWorld(BoundingKit b) { b.ShowVolume(out SimpleSphere s, out SimpleCuboid c); seg.ShowCamera(out CameraKit cam); if (s != null && s.radius > 0) { cam.SetTarget(s.center).SetField(s.radius * 2, s.radius * 2); seg.SetCamera(cam); } return this; }
		public void Delete() { seg.Delete(); }
		public string GetName() => seg.Name();
	}

	public class Model : Sprocket
	{
		internal readonly SegmentKey seg;
		public Model() { }
		internal Model(string name) { seg = Database.CreateRootSegment(); seg.SetName(name); node = seg.node; }
		public SegmentKey GetSegmentKey() => seg ?? new SegmentKey();
		public PortfolioKey GetPortfolioKey() => seg.node.Get<PortfolioKey>("Portfolio") ?? (PortfolioKey)(seg.node.Attributes["Portfolio"] = Database.CreatePortfolio());
		public void Delete() { seg?.Delete(); }
		public string GetName() => seg?.Name();
	}

	public static class Factory
	{
		/// <summary>
		/// The name is ignored for layouts here, while views and models take theirs; HPS applies
		/// the name to the layout as well.
		/// </summary>
		public static Layout CreateLayout(string name = "") => new Layout();
		public static View CreateView(string name = "") => new View(name);
		public static Model CreateModel(string name = "") => new Model(name);
	}

	public class AxisTriadControl : Object
	{
		public enum Location { TopRight, TopLeft, BottomRight, BottomLeft, Custom }
		private readonly SegmentKey seg;
		private bool visible;
		private Location location = Location.BottomLeft;
		private Rectangle position = new Rectangle(-1, -0.6f, -1, -0.6f);
		internal AxisTriadControl(SegmentKey seg) { this.seg = seg; foreach (var a in new[] { "x", "y", "z" }) seg.Subsegment(a); }
		public AxisTriadControl SetVisibility(bool v) { visible = v; return this; }
		public AxisTriadControl SetLocation(Location l, Rectangle r) { location = l; position = r; return this; }
		public AxisTriadControl SetLocation(Location l) { location = l; return this; }
		public Location GetLocation() => location;
		public Rectangle GetPosition() => position;
		/// <summary>
		/// Text visibility is not stored in this stub; the call only returns the control.
		/// </summary>
		public AxisTriadControl SetTextVisibility(bool s) => this;
		public SegmentKey GetSegmentKey() => seg;
	}

	/// <summary>The view's operator stack: operators pushed last get events first.</summary>
	public class OperatorControl : Object
	{
		private readonly View view;
		internal readonly List<Operator> stack = new List<Operator>();
		internal OperatorControl(View view) { this.view = view; }
		public enum Priority { Low, Default, High }
		/// <summary>
		/// The priority is ignored and the operator always goes on top of the stack, whereas HPS
		/// keeps higher-priority operators above lower-priority ones.
		/// </summary>
		public OperatorControl Push(Operator op, Priority priority = Priority.Default)
		{
			stack.Add(op);
			op.attached = view;
			op.OnViewAttached(view);
			return this;
		}
		public bool Pop(out Operator op)
		{
			op = stack.LastOrDefault();
			if (op == null) return false;
			stack.RemoveAt(stack.Count - 1);
			op.OnViewDetached(view);
			op.attached = null;
			return true;
		}
		public bool Pop() => Pop(out _);
		public bool Remove(Operator op) { var ok = stack.Remove(op); if (ok) { op.OnViewDetached(view); op.attached = null; } return ok; }
		public OperatorControl UnsetEverything() { foreach (var op in stack.ToList()) Remove(op); return this; }
		public ulong GetCount() => (ulong)stack.Count;
		public bool ShowTop(out Operator op) { op = stack.LastOrDefault(); return op != null; }
		public bool Show(out Operator[] ops) { ops = stack.AsEnumerable().Reverse().ToArray(); return ops.Length > 0; }
	}

	public class Operator : IDisposable
	{
		internal View attached;
		private readonly MouseButtons mouseTrigger;
		private readonly ModifierKeys modifierTrigger;
		public Operator() : this(MouseButtons.ButtonLeft(), new ModifierKeys()) { }
		public Operator(MouseButtons mouseTrigger) : this(mouseTrigger, new ModifierKeys()) { }
		public Operator(MouseButtons mouseTrigger, ModifierKeys modifierTrigger) { this.mouseTrigger = mouseTrigger; this.modifierTrigger = modifierTrigger; }
		public MouseButtons GetMouseTrigger() => mouseTrigger;
		public ModifierKeys GetModifierTrigger() => modifierTrigger;
		public virtual string GetName() => GetType().Name;
		public virtual bool OnMouseDown(MouseState in_state) => false;
		public virtual bool OnMouseUp(MouseState in_state) => false;
		public virtual bool OnMouseMove(MouseState in_state) => false;
		public virtual bool OnMouseWheel(MouseState in_state) => false;
		public virtual bool OnMouseLeave(MouseState in_state) => false;
		public virtual void OnViewAttached(View in_attached_view) { }
		public virtual void OnViewDetached(View in_detached_view) { }
		public virtual void OnModelAttached() { }
		public virtual void OnModelDetached() { }
		public virtual void Dispose() { }
	}

	public class MouseButtons : IEquatable<MouseButtons>
	{
		internal int bits;
		public MouseButtons() { }
		internal MouseButtons(int bits) { this.bits = bits; }
		public static MouseButtons ButtonLeft() => new MouseButtons(1);
		public static MouseButtons ButtonRight() => new MouseButtons(2);
		public static MouseButtons ButtonMiddle() => new MouseButtons(4);
		public MouseButtons X1(bool s) { bits = s ? bits | 8 : bits & ~8; return this; }
		public MouseButtons X2(bool s) { bits = s ? bits | 16 : bits & ~16; return this; }
		public bool Left() => (bits & 1) != 0;
		public bool Right() => (bits & 2) != 0;
		public bool Middle() => (bits & 4) != 0;
		public bool None() => bits == 0;
		public MouseButtons Left(bool s) { bits = s ? bits | 1 : bits & ~1; return this; }
		public MouseButtons Right(bool s) { bits = s ? bits | 2 : bits & ~2; return this; }
		public MouseButtons Middle(bool s) { bits = s ? bits | 4 : bits & ~4; return this; }
		public bool Equals(MouseButtons o) => !ReferenceEquals(o, null) && o.bits == bits;
		public override bool Equals(object o) => Equals(o as MouseButtons);
		public override int GetHashCode() => bits;
		public static bool operator ==(MouseButtons a, MouseButtons b) => ReferenceEquals(a, b) || !ReferenceEquals(a, null) && a.Equals(b);
		public static bool operator !=(MouseButtons a, MouseButtons b) => !(a == b);
	}

	public class ModifierKeys : IEquatable<ModifierKeys>
	{
		internal int bits;
		public ModifierKeys() { }
		internal ModifierKeys(int bits) { this.bits = bits; }
		public static ModifierKeys KeyShift() => new ModifierKeys(1);
		public static ModifierKeys KeyControl() => new ModifierKeys(2);
		public static ModifierKeys KeyAlt() => new ModifierKeys(4);
		public bool Shift() => (bits & 1) != 0;
		public bool Control() => (bits & 2) != 0;
		public bool Alt() => (bits & 4) != 0;
		public bool None() => bits == 0;
		public ModifierKeys Shift(bool s) { bits = s ? bits | 1 : bits & ~1; return this; }
		public ModifierKeys Control(bool s) { bits = s ? bits | 2 : bits & ~2; return this; }
		public ModifierKeys Alt(bool s) { bits = s ? bits | 4 : bits & ~4; return this; }
		public bool Equals(ModifierKeys o) => !ReferenceEquals(o, null) && o.bits == bits;
		public override bool Equals(object o) => Equals(o as ModifierKeys);
		public override int GetHashCode() => bits;
		public static bool operator ==(ModifierKeys a, ModifierKeys b) => ReferenceEquals(a, b) || !ReferenceEquals(a, null) && a.Equals(b);
		public static bool operator !=(ModifierKeys a, ModifierKeys b) => !(a == b);
		public static ModifierKeys operator +(ModifierKeys a, ModifierKeys b) => new ModifierKeys(a.bits | b.bits);
	}

	public class InputEvent : Event
	{
		public ModifierKeys ModifierKeyState = new ModifierKeys();
		public ModifierKeys GetModifierKeys() => ModifierKeyState;
	}

	public class MouseEvent : InputEvent
	{
		public enum Action { ButtonUp, ButtonDown, Move, Scroll, Enter, Leave, Unknown }
		public Action CurrentAction;
		public WindowPoint Location;
		public MouseButtons CurrentButton = new MouseButtons();
		public float WheelDelta;
		public ulong ClickCount;
		public MouseEvent() { }
		public MouseEvent(Action action, WindowPoint location, MouseButtons button, ModifierKeys modifiers, ulong clickCount = 1)
		{ CurrentAction = action; Location = location; CurrentButton = button ?? new MouseButtons(); ModifierKeyState = modifiers ?? new ModifierKeys(); ClickCount = clickCount; }
		public MouseEvent(Action action, float wheelDelta, WindowPoint location, ModifierKeys modifiers)
		{ CurrentAction = action; WheelDelta = wheelDelta; Location = location; ModifierKeyState = modifiers ?? new ModifierKeys(); }
	}

	/// <summary>The state an operator reads for the event being handled.</summary>
	public class MouseState : Object
	{
		internal MouseEvent active = new MouseEvent();
		internal KeyPath path = new KeyPath();
		internal WindowKey source = new WindowKey();
		public MouseState() { }
		public void Set(Key[] path, MouseEvent e, WindowPoint location, MouseButtons buttons, ModifierKeys modifiers) => Set(new KeyPath(path), e, location, buttons, modifiers);
		public void Set(KeyPath path, MouseEvent e, WindowPoint location, MouseButtons buttons, ModifierKeys modifiers)
		{
			this.path = new KeyPath(path); active = e; active.Location = location; active.CurrentButton = buttons; active.ModifierKeyState = modifiers;
			source = path?.keys.OfType<WindowKey>().LastOrDefault() ?? (path?.keys.LastOrDefault() is Key k && k.Type() == HPS.Type.WindowKey ? new WindowKey(k) : source);
		}
		public MouseState(MouseEvent e, WindowKey source, KeyPath path = null) { active = e; this.source = source ?? new WindowKey(); this.path = path ?? new KeyPath(new Key[] { this.source }); }
		public WindowPoint GetLocation() => active.Location;
		public MouseButtons GetButtons() => active.CurrentButton;
		public ModifierKeys GetModifierKeys() => active.ModifierKeyState;
		public MouseEvent GetActiveEvent() => active;
		public KeyPath GetEventPath() => new KeyPath(path);
		public WindowKey GetEventSource() => source;
	}

	public class SelectionItem : Object
	{
		internal Key key;
		internal KeyPath path;
		internal WindowPoint windowPos;
		internal WorldPoint worldPos;
		internal ulong[] faces = new ulong[0], vertices = new ulong[0], edges = new ulong[0];
		public bool ShowSelectedItem(out Key outKey) { outKey = key ?? new Key(); return key != null; }
		public bool ShowPath(out KeyPath outPath) { outPath = new KeyPath(path); return path != null; }
		public bool ShowSelectionPosition(out WindowPoint p) { p = windowPos; return true; }
		public bool ShowSelectionPosition(out WorldPoint p) { p = worldPos; return true; }
		public bool ShowFaces(out ulong[] f) { f = faces; return f.Length > 0; }
		public bool ShowVertices(ref ulong[] v) { v = vertices; return v.Length > 0; }
		public bool ShowEdges(out ulong[] a, out ulong[] b) { a = b = edges; return edges.Length > 0; }
	}

	public class SelectionResults : Object
	{
		internal readonly List<SelectionItem> items = new List<SelectionItem>();
		public SelectionResults() { }
		public ulong GetCount() => (ulong)items.Count;
		public SelectionResultsIterator GetIterator() => new SelectionResultsIterator(items);
		public override HPS.Type Type() => HPS.Type.GenericKey;
	}

	public class SelectionResultsIterator : Object
	{
		private readonly List<SelectionItem> items; private int i;
		internal SelectionResultsIterator(List<SelectionItem> items) { this.items = items; }
		public bool IsValid() => i < items.Count;
		public void Next() { i++; }
		public SelectionItem GetItem() => items[i];
		public void Reset() { i = 0; }
	}

	public class SearchResults : Object
	{
		internal readonly List<Key> keys;
		public SearchResults() { keys = new List<Key>(); }
		internal SearchResults(List<Key> keys) { this.keys = keys; }
		public ulong GetCount() => (ulong)keys.Count;
		public SearchResultsIterator GetIterator() => new SearchResultsIterator(keys);
		public override HPS.Type Type() => HPS.Type.GenericKey;
	}

	public class SearchResultsIterator : Object
	{
		private readonly List<Key> keys; private int i;
		internal SearchResultsIterator(List<Key> keys) { this.keys = keys; }
		public bool IsValid() => i < keys.Count;
		public void Next() { i++; }
		public Key GetItem() => keys[i];
	}

	public class InvalidObjectException : Exception { public InvalidObjectException(string m = null) : base(m) { } }
	public class InvalidSpecificationException : Exception { public InvalidSpecificationException(string m = null) : base(m) { } }
	public class IOException : Exception { public IOException(string m = null) : base(m) { } }
}
