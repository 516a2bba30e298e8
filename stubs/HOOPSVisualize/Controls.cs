// Stand-in for HOOPS Visualize (HPS): the attribute controls a segment hands out. Each keeps what is set on the
// segment (by name, in the segment tree) and shows it back; Unset removes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HPS
{
	public class Control<T> : Object where T : Control<T>
	{
		internal readonly string prefix;
		internal readonly SegmentKey seg;
		internal Control(SegmentKey seg, string prefix) : base(seg.node) { this.seg = seg; this.prefix = prefix; }
		internal T S(string name, object value) { node.Set(prefix + "." + name, value); return (T)this; }
		internal bool G<V>(string name, out V value) => node.Show(prefix + "." + name, out value);
		internal V G<V>(string name, V def) => node.Get(prefix + "." + name, def);
		internal T U(string name) { node.Unset(prefix + "." + name); return (T)this; }
		public T UnsetEverything() { node.Unset(prefix); return (T)this; }
	}

	public class VisibilityControl : Control<VisibilityControl>
	{
		internal VisibilityControl(SegmentKey s) : base(s, "Visibility") { }
		public VisibilityControl SetFaces(bool s) => S("Faces", s);
		public VisibilityControl SetEdges(bool s) => S("Edges", s);
		public VisibilityControl SetPerimeterEdges(bool s) => S("PerimeterEdges", s);
		public VisibilityControl SetLines(bool s) => S("Lines", s);
		public VisibilityControl SetVertices(bool s) => S("Vertices", s);
		public VisibilityControl SetText(bool s) => S("Text", s);
		public VisibilityControl SetLights(bool s) => S("Lights", s);
		public VisibilityControl SetCutFaces(bool s) => S("CutFaces", s);
		public VisibilityControl SetCutEdges(bool s) => S("CutEdges", s);
		public bool ShowFaces(out bool s) => G("Faces", out s);
		public bool ShowEdges(out bool s) => G("Edges", out s);
		public bool ShowLines(out bool s) => G("Lines", out s);
		public bool ShowText(out bool s) => G("Text", out s);
	}

	public class MaterialKit : Kit
	{
		public MaterialKit() { }
		public MaterialKit SetDiffuseColor(RGBAColor c) => Put<MaterialKit>("DiffuseColor", c);
		public MaterialKit SetSpecular(RGBAColor c) => Put<MaterialKit>("Specular", c);
	}

	public class MaterialMappingControl : Control<MaterialMappingControl>
	{
		internal MaterialMappingControl(SegmentKey s) : base(s, "Material") { }
		public MaterialMappingControl SetFaceColor(RGBAColor c) => S("FaceColor", c);
		public MaterialMappingControl SetFaceAlpha(float a) => S("FaceAlpha", a);
		public MaterialMappingControl SetBackFaceColor(RGBAColor c) => S("BackFaceColor", c);
		public MaterialMappingControl SetFaceTexture(string name) => S("FaceTexture", name);
		public MaterialMappingControl SetFrontFaceMaterial(MaterialKit m) => S("FrontFaceMaterial", m);
		public MaterialMappingControl SetBackFaceMaterial(MaterialKit m) => S("BackFaceMaterial", m);
		public MaterialMappingControl SetEdgeColor(RGBAColor c) => S("EdgeColor", c);
		public MaterialMappingControl SetLineColor(RGBAColor c) => S("LineColor", c);
		public MaterialMappingControl SetMarkerColor(RGBAColor c) => S("MarkerColor", c);
		public MaterialMappingControl SetVertexColor(RGBAColor c) => S("VertexColor", c);
		public MaterialMappingControl SetVertexAlpha(float a) => S("VertexAlpha", a);
		public MaterialMappingControl SetTextColor(RGBAColor c) => S("TextColor", c);
		public MaterialMappingControl SetWindowColor(RGBAColor c) => S("WindowColor", c);
		public MaterialMappingControl SetWindowContrastColor(RGBAColor c) => S("WindowContrastColor", c);
		public bool ShowFrontFaceMaterial(out Material.Type type, out MaterialKit kit, out float value)
		{
			var ok = G("FrontFaceMaterial", out kit); type = Material.Type.MaterialKit; value = 0;
			if (!ok) kit = new MaterialKit().SetDiffuseColor(G<RGBAColor>("FaceColor", new RGBAColor(1f)));
			return true;
		}
		public bool ShowBackFaceMaterial(out Material.Type type, out MaterialKit kit, out float value)
		{
			var ok = G("BackFaceMaterial", out kit); type = Material.Type.MaterialKit; value = 0;
			if (!ok) kit = new MaterialKit().SetDiffuseColor(G<RGBAColor>("BackFaceColor", new RGBAColor(1f)));
			return true;
		}
		public bool ShowWindowColor(out Material.Type type, out RGBAColor c, out float value) { type = Material.Type.RGBAColor; value = 0; c = G<RGBAColor>("WindowColor", new RGBAColor(1f)); return true; }
		public bool ShowWindowContrastColor(out Material.Type type, out RGBAColor c, out float value) { type = Material.Type.RGBAColor; value = 0; c = G<RGBAColor>("WindowContrastColor", new RGBAColor(0f)); return true; }
		public MaterialMappingControl UnsetFaceMaterial() { U("FaceColor"); U("FaceAlpha"); return U("FrontFaceMaterial"); }
	}

	public class AttributeLockControl : Control<AttributeLockControl>
	{
		internal AttributeLockControl(SegmentKey s) : base(s, "Lock") { }
		public AttributeLockControl SetLock(AttributeLock.Type t, bool state = true) => S(t.ToString(), state);
		public AttributeLockControl SetLock(AttributeLock.Type[] types, bool[] states) { for (int i = 0; i < types.Length; i++) SetLock(types[i], states[i]); return this; }
		public AttributeLockControl SetLock(AttributeLock.Type[] types, bool state) { foreach (var t in types) SetLock(t, state); return this; }
		public AttributeLockControl UnsetLock(AttributeLock.Type t) => U(t.ToString());
		public bool ShowLock(AttributeLock.Type t, out bool state) => G(t.ToString(), out state);
		public bool ShowLock(out AttributeLock.Type[] types, out bool[] states)
		{
			var ks = node.Attributes.Where(kv => kv.Key.StartsWith("Lock.")).ToList();
			types = ks.Select(kv => (AttributeLock.Type)Enum.Parse(typeof(AttributeLock.Type), kv.Key.Substring(5))).ToArray();
			states = ks.Select(kv => (bool)kv.Value).ToArray();
			return types.Length > 0;
		}
	}

	public class DrawingAttributeControl : Control<DrawingAttributeControl>
	{
		internal DrawingAttributeControl(SegmentKey s) : base(s, "Drawing") { }
		public DrawingAttributeControl SetOverlay(Drawing.Overlay o) => S("Overlay", o);
		public DrawingAttributeControl SetDepthRange(float near, float far) => S("DepthRange", new[] { near, far });
		public DrawingAttributeControl SetPolygonHandedness(Drawing.Handedness h) => S("PolygonHandedness", h);
		public DrawingAttributeControl SetDepthWriting(bool s) => S("DepthWriting", s);
		public DrawingAttributeControl SetDisplayLists(Performance.DisplayLists d) => S("DisplayLists", d);
		public DrawingAttributeControl SetGeneralDisplacement(int d) => S("GeneralDisplacement", d);
		public bool ShowWorldHandedness(out Drawing.Handedness h) => G("WorldHandedness", out h);
	}

	public class CameraControl : Control<CameraControl>
	{
		internal CameraControl(SegmentKey s) : base(s, "CameraControl") { }
		private CameraControl Edit(Func<CameraKit, CameraKit> f) { seg.ShowCamera(out var c); seg.SetCamera(f(c)); return this; }
		public CameraControl SetPosition(Point p) => Edit(c => c.SetPosition(p));
		public CameraControl SetTarget(Point p) => Edit(c => c.SetTarget(p));
		public CameraControl SetUpVector(Vector u) => Edit(c => c.SetUpVector(u));
		public CameraControl SetField(float w, float h) => Edit(c => c.SetField(w, h));
		public CameraControl SetProjection(Camera.Projection p) => Edit(c => c.SetProjection(p));
		public CameraControl SetNearLimit(float l) => Edit(c => c.SetNearLimit(l));
		public CameraControl Dolly(float x, float y, float z) => Edit(c => c.Dolly(x, y, z));
		public CameraControl Orbit(float t, float p) => Edit(c => c.Orbit(t, p));
		public CameraControl Roll(float t) => Edit(c => c.Roll(t));
		public CameraControl Zoom(float z) => Edit(c => c.Zoom(z));
		public bool ShowPosition(out Point p) { seg.ShowCamera(out var c); return c.ShowPosition(out p); }
		public bool ShowTarget(out Point p) { seg.ShowCamera(out var c); return c.ShowTarget(out p); }
		public bool ShowUpVector(out Vector u) { seg.ShowCamera(out var c); return c.ShowUpVector(out u); }
		public bool ShowField(out float w, out float h) { seg.ShowCamera(out var c); return c.ShowField(out w, out h); }
		public bool ShowWidth(out float w) { seg.ShowCamera(out var c); return c.ShowWidth(out w); }
		public bool ShowHeight(out float h) { seg.ShowCamera(out var c); return c.ShowHeight(out h); }
		public bool ShowProjection(out Camera.Projection p) { seg.ShowCamera(out var c); return c.ShowProjection(out p); }
		public bool ShowNearLimit(out float l) { seg.ShowCamera(out var c); return c.ShowNearLimit(out l); }
	}

	public class PortfolioControl : Control<PortfolioControl>
	{
		internal PortfolioControl(SegmentKey s) : base(s, "Portfolio") { }
		private List<PortfolioKey> Stack => G<List<PortfolioKey>>("Stack", null) ?? (List<PortfolioKey>)(node.Attributes[prefix + ".Stack"] = new List<PortfolioKey>());
		public PortfolioControl Push(PortfolioKey p) { Stack.Add(p); return this; }
		public bool Pop() { var s = Stack; if (s.Count == 0) return false; s.RemoveAt(s.Count - 1); return true; }
		public bool Pop(out PortfolioKey p) { var s = Stack; p = s.LastOrDefault() ?? new PortfolioKey(); return Pop(); }
		public PortfolioControl Set(PortfolioKey[] ps) { Stack.Clear(); Stack.AddRange(ps); return this; }
		public ulong GetCount() => (ulong)Stack.Count;
		public bool ShowTop(out PortfolioKey p) { p = Stack.LastOrDefault() ?? new PortfolioKey(); return Stack.Count > 0; }
		public bool Show(out PortfolioKey[] ps) { ps = Stack.ToArray(); return ps.Length > 0; }
	}

	public class SubwindowControl : Control<SubwindowControl>
	{
		internal SubwindowControl(SegmentKey s) : base(s, "Subwindow") { }
		public SubwindowControl SetBackground(Subwindow.Background b) => S("Background", b);
		/// <summary>
		/// The definition name is dropped here, while HPS uses it for image and cube-map
		/// backgrounds.
		/// </summary>
		public SubwindowControl SetBackground(Subwindow.Background b, string definition) => S("Background", b);
		public SubwindowControl SetRenderingAlgorithm(Subwindow.RenderingAlgorithm a) => S("RenderingAlgorithm", a);
	}

	public class ModellingMatrixControl : Control<ModellingMatrixControl>
	{
		internal ModellingMatrixControl(SegmentKey s) : base(s, "X") { }
		private float[] M => node.Get("ModellingMatrix", new MatrixKit().elements);
		private ModellingMatrixControl Put(float[] m) { node.Set("ModellingMatrix", m); return this; }
		public ModellingMatrixControl SetElements(float[] e) => Put(e.ToArray());
		public ModellingMatrixControl SetElements(MatrixKit m) => Put(m.elements.ToArray());
		public bool ShowElements(out float[] e) { var ok = node.Show("ModellingMatrix", out float[] m); e = ok ? m.ToArray() : new MatrixKit().elements; return ok; }
		public ModellingMatrixControl Scale(float x, float y, float z) => Put(new MatrixKit(M).Multiply(new MatrixKit(new float[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 })).elements);
		public new ModellingMatrixControl UnsetEverything() { node.Unset("ModellingMatrix"); return this; }
	}

	public class PostProcessEffectsControl : Control<PostProcessEffectsControl>
	{
		internal PostProcessEffectsControl(SegmentKey s) : base(s, "PostProcess") { }
		/// <summary>
		/// These four setters keep only the on/off state. HPS stores the other settings with the
		/// effect, but this stub drops strength, quality, radius, blur passes, shape, tolerance,
		/// heavy exterior and exponent.
		/// </summary>
		public PostProcessEffectsControl SetAmbientOcclusion(bool s, float strength = 1f, PostProcessEffects.AmbientOcclusion.Quality q = PostProcessEffects.AmbientOcclusion.Quality.Fastest, float radius = 1f) => S("AmbientOcclusion", s);
		public PostProcessEffectsControl SetBloom(bool s, float strength = 1f, uint blurPasses = 1, PostProcessEffects.Bloom.Shape shape = PostProcessEffects.Bloom.Shape.Radial) => S("Bloom", s);
		public PostProcessEffectsControl SetSilhouetteEdges(bool s, float tolerance = 1f, bool heavyExterior = false) => S("SilhouetteEdges", s);
		public PostProcessEffectsControl SetEyeDomeLighting(bool s, float exponent = 50f, float tolerance = 1f, float strength = 1f) => S("EyeDomeLighting", s);
		/// <summary>
		/// The extra values these Show methods give, as in PostProcessEffectsKit, are fixed numbers
		/// rather than what was set, whereas HPS reports the stored settings.
		/// </summary>
		public bool ShowAmbientOcclusion(out bool s, out float strength, out PostProcessEffects.AmbientOcclusion.Quality q, out float radius) { strength = 1; q = 0; radius = 1; return G("AmbientOcclusion", out s); }
		public bool ShowBloom(out bool s, out float strength, out uint blurPasses, out PostProcessEffects.Bloom.Shape shape) { strength = 1; blurPasses = 1; shape = 0; return G("Bloom", out s); }
		public bool ShowSilhouetteEdges(out bool s, out float tolerance, out bool heavyExterior) { tolerance = 1; heavyExterior = false; return G("SilhouetteEdges", out s); }
		public bool ShowEyeDomeLighting(out bool s, out float exponent, out float tolerance, out float strength) { exponent = 50; tolerance = 1; strength = 1; return G("EyeDomeLighting", out s); }
		public bool ShowDepthOfField(out bool s, out float strength, out float near, out float far) { strength = 1; near = 0; far = 1; return G("DepthOfField", out s); }
	}

	/// <summary>The post-process settings of a window, as set through its control.</summary>
	public class PostProcessEffectsKit : Kit
	{
		private readonly Node n;
		internal PostProcessEffectsKit(Node n) { this.n = n; }
		private bool G(string name, out bool s) => n.Show("PostProcess." + name, out s);
		public bool ShowAmbientOcclusion(out bool s, out float strength, out PostProcessEffects.AmbientOcclusion.Quality q, out float radius, out float sharpness) { strength = 1; q = 0; radius = 1; sharpness = 1; return G("AmbientOcclusion", out s); }
		public bool ShowBloom(out bool s, out float strength, out uint blurPasses, out PostProcessEffects.Bloom.Shape shape) { strength = 1; blurPasses = 1; shape = 0; return G("Bloom", out s); }
		public bool ShowDepthOfField(out bool s, out float strength, out float near, out float far) { strength = 1; near = 0; far = 1; return G("DepthOfField", out s); }
		public bool ShowEyeDomeLighting(out bool s, out float exponent, out float tolerance, out float strength) { exponent = 50; tolerance = 1; strength = 1; return G("EyeDomeLighting", out s); }
		public bool ShowSilhouetteEdges(out bool s, out float tolerance, out bool heavyExterior) { tolerance = 1; heavyExterior = false; return G("SilhouetteEdges", out s); }
		public bool ShowWorldScale(out float scale) { scale = 1; return n.Show("PostProcess.WorldScale", out scale); }
	}

	public class LineAttributeControl : Control<LineAttributeControl>
	{
		internal LineAttributeControl(SegmentKey s) : base(s, "Line") { }
		public LineAttributeControl SetWeight(float w) => S("Weight", w).S("Units", Line.SizeUnits.ScaleFactor);
		public LineAttributeControl SetWeight(float w, Line.SizeUnits u) => S("Weight", w).S("Units", u);
		public LineAttributeControl SetPattern(string name) => S("Pattern", name);
	}

	public class EdgeAttributeControl : Control<EdgeAttributeControl>
	{
		internal EdgeAttributeControl(SegmentKey s) : base(s, "Edge") { }
		public EdgeAttributeControl SetWeight(float w) => S("Weight", w);
		public EdgeAttributeControl SetWeight(float w, Edge.SizeUnits u) => S("Weight", w).S("Units", u);
		public EdgeAttributeControl SetPattern(string name) => S("Pattern", name);
	}

	public class HiddenLineAttributeControl : Control<HiddenLineAttributeControl>
	{
		internal HiddenLineAttributeControl(SegmentKey s) : base(s, "HiddenLine") { }
		public HiddenLineAttributeControl SetColor(RGBAColor c) => S("Color", c);
		public HiddenLineAttributeControl SetDimFactor(float f) => S("DimFactor", f);
		public HiddenLineAttributeControl SetRenderFaces(bool s) => S("RenderFaces", s);
		public HiddenLineAttributeControl SetAlgorithm(int a) => S("Algorithm", a);
		public HiddenLineAttributeControl SetVisibility(bool s) => S("Visibility", s);
	}

	public class CuttingSectionAttributeControl : Control<CuttingSectionAttributeControl>
	{
		internal CuttingSectionAttributeControl(SegmentKey s) : base(s, "CuttingSection") { }
		public CuttingSectionAttributeControl SetCuttingLevel(CuttingSection.CuttingLevel l) => S("CuttingLevel", l);
		public CuttingSectionAttributeControl SetCutFaces(bool s) => S("CutFaces", s);
		public CuttingSectionAttributeControl SetCutEdges(bool s) => S("CutEdges", s);
	}

	public class PerformanceControl : Control<PerformanceControl>
	{
		internal PerformanceControl(SegmentKey s) : base(s, "Performance") { }
		public PerformanceControl SetDisplayLists(Performance.DisplayLists d) => S("DisplayLists", d);
		public PerformanceControl SetStaticModel(Performance.StaticModel m) => S("StaticModel", m);
		public PerformanceControl SetResourceMonitor(bool s) => S("ResourceMonitor", s);
	}

	/// <summary>Highlights are kept per key path as the style name they were given.</summary>
	public class HighlightControl : Control<HighlightControl>
	{
		internal HighlightControl(SegmentKey s) : base(s, "Highlight") { }
		private List<KeyValuePair<KeyPath, HighlightOptionsKit>> List => G<List<KeyValuePair<KeyPath, HighlightOptionsKit>>>("List", null) ?? (List<KeyValuePair<KeyPath, HighlightOptionsKit>>)(node.Attributes[prefix + ".List"] = new List<KeyValuePair<KeyPath, HighlightOptionsKit>>());
		private static bool Same(KeyPath a, KeyPath b) => a.keys.Count == b.keys.Count && a.keys.Zip(b.keys, (x, y) => x.Equals(y)).All(t => t);
		public HighlightControl Highlight(KeyPath path, HighlightOptionsKit options, bool remove_existing = true)
		{
			if (remove_existing) List.RemoveAll(kv => Same(kv.Key, path));
			List.Add(new KeyValuePair<KeyPath, HighlightOptionsKit>(new KeyPath(path), new HighlightOptionsKit(options)));
			return this;
		}
		public HighlightControl Highlight(Key key, HighlightOptionsKit options, bool remove_existing = true) => Highlight(new KeyPath(new[] { key }), options, remove_existing);
		public HighlightControl Highlight(SearchResults items, HighlightOptionsKit options, bool remove_existing = true) { foreach (var k in items.keys) Highlight(k, options, remove_existing); return this; }
		public HighlightControl Highlight(SelectionResults items, HighlightOptionsKit options, bool remove_existing = true) { foreach (var i in items.items) Highlight(i.path ?? new KeyPath(new[] { i.key }), options, remove_existing); return this; }
		public HighlightControl Unhighlight(KeyPath path, HighlightOptionsKit options = null)
		{
			List.RemoveAll(kv => Same(kv.Key, path) && (options == null || kv.Value.Get<string>("StyleName") == options.Get<string>("StyleName")));
			return this;
		}
		public HighlightControl Unhighlight(Key key, HighlightOptionsKit options = null) => Unhighlight(new KeyPath(new[] { key }), options);
		public HighlightControl Unhighlight(HighlightOptionsKit options) { List.RemoveAll(kv => kv.Value.Get<string>("StyleName") == options.Get<string>("StyleName")); return this; }
	}

	public class MarkerAttributeControl : Control<MarkerAttributeControl>
	{
		internal MarkerAttributeControl(SegmentKey s) : base(s, "Marker") { }
		public MarkerAttributeControl SetSymbol(string glyph) => S("Symbol", glyph);
		public MarkerAttributeControl SetSize(float size) => S("Size", size).S("Units", Marker.SizeUnits.ScaleFactor);
		public MarkerAttributeControl SetSize(float size, Marker.SizeUnits u) => S("Size", size).S("Units", u);
		public bool ShowSize(out float size, out Marker.SizeUnits u) { u = G("Units", Marker.SizeUnits.ScaleFactor); return G("Size", out size); }
	}

	public class StyleControl : Control<StyleControl>
	{
		internal StyleControl(SegmentKey s) : base(s, "Style") { }
		private List<object> Stack => G<List<object>>("Stack", null) ?? (List<object>)(node.Attributes[prefix + ".Stack"] = new List<object>());
		public StyleControl PushNamed(string name) { Stack.Add(name); return this; }
		/// <summary>
		/// The condition is dropped and the style is pushed unconditionally; in HPS a conditional
		/// style applies only where its condition holds.
		/// </summary>
		public StyleControl PushNamed(string name, ConditionalExpression condition) { Stack.Add(name); return this; }
		public StyleControl PushSegment(SegmentKey style) { Stack.Add(style); return this; }
		public StyleControl PushSegment(SegmentKey style, ConditionalExpression condition) { Stack.Add(style); return this; }
		public StyleControl SetSegment(SegmentKey style) { Stack.Clear(); Stack.Add(style); return this; }
		public bool Pop() { if (Stack.Count == 0) return false; Stack.RemoveAt(Stack.Count - 1); return true; }
		public ulong GetCount() => (ulong)Stack.Count;
		public bool ShowTop(out Style.Type type, out SegmentKey segment, out string name)
		{
			var top = Stack.LastOrDefault();
			type = top is string ? Style.Type.Named : Style.Type.Segment; segment = top as SegmentKey ?? new SegmentKey(); name = top as string;
			return top != null;
		}
		public bool Show(out StyleKey[] styles)
		{
			styles = Stack.Select(o => new StyleKey { source = o }).ToArray();
			return styles.Length > 0;
		}
		public bool Show(out Style.Type[] types, out SegmentKey[] segments, out string[] names)
		{
			types = Stack.Select(o => o is string ? Style.Type.Named : Style.Type.Segment).ToArray();
			segments = Stack.Select(o => o as SegmentKey ?? new SegmentKey()).ToArray();
			names = Stack.Select(o => o as string ?? "").ToArray();
			return types.Length > 0;
		}
	}

	public class VisualEffectsControl : Control<VisualEffectsControl>
	{
		internal VisualEffectsControl(SegmentKey s) : base(s, "VisualEffects") { }
		public VisualEffectsControl SetAntiAliasing(bool s) => S("AntiAliasing", s);
		public VisualEffectsControl SetEyeDomeLightingEnabled(bool s) => S("EyeDomeLighting", s);
		public VisualEffectsControl SetSilhouetteEdgesEnabled(bool s) => S("SilhouetteEdges", s);
	}

	public class TransparencyControl : Control<TransparencyControl>
	{
		internal TransparencyControl(SegmentKey s) : base(s, "Transparency") { }
		public TransparencyControl SetAlgorithm(Transparency.Algorithm a) => S("Algorithm", a);
		public TransparencyControl SetMethod(Transparency.Method m) => S("Method", m);
		public TransparencyControl SetDepthPeelingLayers(uint n) => S("DepthPeelingLayers", n);
		public TransparencyControl SetDepthWriting(bool s) => S("DepthWriting", s);
	}

	public class CullingControl : Control<CullingControl>
	{
		internal CullingControl(SegmentKey s) : base(s, "Culling") { }
		public CullingControl SetBackFace(bool s) => S("BackFace", s);
		public CullingControl SetExtent(uint pixels) => S("Extent", pixels);
		public CullingControl SetDeferralExtent(uint pixels) => S("DeferralExtent", pixels);
		public CullingControl SetVolume(SimpleCuboid c) => S("Volume", c);
	}

	public class ConditionControl : Control<ConditionControl>
	{
		internal ConditionControl(SegmentKey s) : base(s, "ConditionControl") { }
		public ConditionControl SetCondition(string c) { seg.SetCondition(c); return this; }
		public ConditionControl SetConditions(string[] cs) { seg.SetConditions(cs); return this; }
		public ConditionControl UnsetCondition(string c) { seg.UnsetCondition(c); return this; }
		public bool ShowConditions(out string[] cs) => seg.ShowConditions(out cs);
		public ulong GetCount() { seg.ShowConditions(out var cs); return (ulong)cs.Length; }
	}

	public class TextAttributeControl : Control<TextAttributeControl>
	{
		internal TextAttributeControl(SegmentKey s) : base(s, "TextAttr") { }
		public TextAttributeControl SetSize(float size, Text.SizeUnits u) => S("Size", size).S("Units", u);
		public TextAttributeControl SetFont(string font) => S("Font", font);
		public TextAttributeControl SetAlignment(Text.Alignment a) => S("Alignment", a);
		public TextAttributeControl SetAlignment(Text.Alignment a, Text.ReferenceFrame f) => S("Alignment", a).S("ReferenceFrame", f);
		public TextAttributeControl SetPreference(Text.Preference p) => S("Preference", p);
		/// <summary>
		/// Only the preference for larger text is kept. HPS switches between the two preferences at
		/// the cutoff, but this stub drops the cutoff, its units and the smaller preference.
		/// </summary>
		public TextAttributeControl SetPreference(float cutoff, Text.SizeUnits units, Text.Preference smaller, Text.Preference larger) => S("Preference", larger);
		public TextAttributeControl SetBackground(bool s) => S("Background", s);
		public TextAttributeControl SetBackground(bool s, string shape) => S("Background", s).S("BackgroundShape", shape);
		public bool ShowSize(out float size, out Text.SizeUnits u) { u = G("Units", Text.SizeUnits.Points); return G("Size", out size); }
	}

	public class BoundingControl : Control<BoundingControl>
	{
		internal BoundingControl(SegmentKey s) : base(s, "BoundingControl") { }
		public BoundingControl SetExclusion(bool s) => S("Exclusion", s);
		public BoundingControl SetVolume(SimpleSphere sp, SimpleCuboid c) { seg.SetBounding(new BoundingKit().SetVolume(sp, c)); return this; }
	}

	/// <summary>Selection on the window: the stand-in draws nothing, so a pick finds nothing.</summary>
	public class SelectionControl : Control<SelectionControl>
	{
		internal SelectionControl(SegmentKey s) : base(s, "SelectionControl") { }
		public ulong SelectByPoint(Point location, SelectionOptionsKit options, out SelectionResults results) { results = new SelectionResults(); return 0; }
		public ulong SelectByPoint(Point location, out SelectionResults results) => SelectByPoint(location, null, out results);
		public ulong SelectByArea(Rectangle area, SelectionOptionsKit options, out SelectionResults results) { results = new SelectionResults(); return 0; }
		public ulong SelectByArea(Rectangle area, ref SelectionResults results) => SelectByArea(area, null, out results);
		public ulong SelectByPolygon(Point[] points, SelectionOptionsKit options, ref SelectionResults results) { results = new SelectionResults(); return 0; }
		public ulong SelectByPolygon(WindowPoint[] points, SelectionOptionsKit options, ref SelectionResults results) { results = new SelectionResults(); return 0; }
	}

	public class WindowInfoControl : Control<WindowInfoControl>
	{
		internal WindowInfoControl(SegmentKey s) : base(s, "WindowInfo") { }
		/// <summary>
		/// A fixed name is returned, where HPS reports the graphics device in use.
		/// </summary>
		public bool ShowGPUName(out string name) { name = "HPS stand-in (no GPU)"; return true; }
	}

	public class WindowOptionsControl : Control<WindowOptionsControl>
	{
		internal WindowOptionsControl(SegmentKey s) : base(s, "WindowOptions") { }
		public bool ShowDriver(out Window.Driver d) { d = G("Driver", Window.Driver.DirectX11); return true; }
		/// <summary>Resizes an off-screen window.</summary>
		public WindowOptionsControl SetSize(uint w, uint h)
		{
			node.Set("Width", w); node.Set("Height", h);
			return this;
		}
		/// <summary>
		/// The window's picture: nothing is drawn, so it is the window colour (its own, else that of the first
		/// segment it includes, else white) over the window's size; as PNG it is encoded.
		/// </summary>
		public bool ShowImage(Image.Format f, out ImageKit kit)
		{
			uint w = node.Get("Width", 1u), h = node.Get("Height", 1u);
			var include = node.Children.FirstOrDefault(c => c.Type == HPS.Type.IncludeKey && c.Target != null)?.Target;
			var color = node.Get<RGBAColor>("Material.WindowColor") ?? include?.Get<RGBAColor>("Material.WindowColor") ?? new RGBAColor(1f);
			var pixel = new[] { color.red, color.green, color.blue, color.alpha }.Select(c => (byte)Math.Round(Math.Max(0, Math.Min(1, c)) * 255)).ToArray();
			var rgba = new byte[w * h * 4];
			for (int i = 0; i < rgba.Length; i++) rgba[i] = pixel[i % 4];
			kit = new ImageKit().SetSize(w, h).SetFormat(f).SetData(f == Image.Format.Png ? Png.Encode(w, h, rgba) : rgba);
			return true;
		}
	}

	public class OffScreenWindowOptionsControl : Control<OffScreenWindowOptionsControl>
	{
		internal OffScreenWindowOptionsControl(SegmentKey s) : base(s, "OffScreenOptions") { }
		public bool ShowDriver(out Window.Driver d) { d = G("Driver", Window.Driver.DirectX11); return true; }
		/// <summary>
		/// The window's picture: nothing is drawn, so it is the window colour (its own, else that of the first
		/// segment it includes, else white) over the window's size; as PNG it is encoded.
		/// </summary>
		public bool ShowImage(Image.Format f, out ImageKit kit)
		{
			uint w = node.Get("Width", 1u), h = node.Get("Height", 1u);
			var include = node.Children.FirstOrDefault(c => c.Type == HPS.Type.IncludeKey && c.Target != null)?.Target;
			var color = node.Get<RGBAColor>("Material.WindowColor") ?? include?.Get<RGBAColor>("Material.WindowColor") ?? new RGBAColor(1f);
			var pixel = new[] { color.red, color.green, color.blue, color.alpha }.Select(c => (byte)Math.Round(Math.Max(0, Math.Min(1, c)) * 255)).ToArray();
			var rgba = new byte[w * h * 4];
			for (int i = 0; i < rgba.Length; i++) rgba[i] = pixel[i % 4];
			kit = new ImageKit().SetSize(w, h).SetFormat(f).SetData(f == Image.Format.Png ? Png.Encode(w, h, rgba) : rgba);
			return true;
		}
	}

	public class DebuggingControl : Control<DebuggingControl>
	{
		internal DebuggingControl(SegmentKey s) : base(s, "Debugging") { }
		public DebuggingControl SetResourceMonitor(bool s) => S("ResourceMonitor", s);
	}

	/// <summary>A minimal PNG writer (8-bit RGBA, one IDAT, stored rows without filtering).</summary>
	internal static class Png
	{
		private static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
		{
			uint c = (uint)n;
			for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
			return c;
		}).ToArray();

		public static byte[] Encode(uint width, uint height, byte[] rgba)
		{
			var raw = new System.IO.MemoryStream();
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0);
				raw.Write(rgba, (int)(y * width * 4), (int)(width * 4));
			}
			var bytes = raw.ToArray();
			var z = new System.IO.MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x9C);
			using (var d = new System.IO.Compression.DeflateStream(z, System.IO.Compression.CompressionMode.Compress, true))
				d.Write(bytes, 0, bytes.Length);
			uint a = 1, b = 0;
			foreach (var x in bytes) { a = (a + x) % 65521; b = (b + a) % 65521; }
			Big(z, (b << 16) | a);
			var png = new System.IO.MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new System.IO.MemoryStream();
			Big(ihdr, width); Big(ihdr, height); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Big(System.IO.Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		private static void Chunk(System.IO.Stream s, string type, byte[] data)
		{
			var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			Big(s, (uint)data.Length);
			s.Write(body, 0, body.Length);
			uint c = 0xFFFFFFFFu;
			foreach (var x in body) c = crcTable[(c ^ x) & 0xFF] ^ (c >> 8);
			Big(s, c ^ 0xFFFFFFFFu);
		}
	}
}
