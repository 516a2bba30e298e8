// Stand-in for HOOPS Visualize (HPS): the kits the program fills and reads back (camera, bounding, matrix, glyph,
// line pattern, image, texture, highlight, window, selection and search options). Settings are kept, not rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HPS
{
	public class CameraKit : Kit
	{
		public CameraKit()
		{
			v["Position"] = new Point(0, 0, 5); v["Target"] = new Point(0, 0, 0); v["UpVector"] = new Vector(0, 1, 0);
			v["FieldWidth"] = 2f; v["FieldHeight"] = 2f; v["Projection"] = Camera.Projection.Perspective; v["NearLimit"] = 0f;
		}
		public CameraKit(CameraKit other) : base(other) { }
		public static CameraKit GetDefault() => new CameraKit();
		public CameraKit SetPosition(Point p) => Put<CameraKit>("Position", p);
		public CameraKit SetTarget(Point p) => Put<CameraKit>("Target", p);
		public CameraKit SetUpVector(Vector u) => Put<CameraKit>("UpVector", u);
		public CameraKit SetField(float width, float height) => Put<CameraKit>("FieldWidth", width).Put<CameraKit>("FieldHeight", height);
		public CameraKit SetProjection(Camera.Projection p) => Put<CameraKit>("Projection", p);
		/// <summary>
		/// The oblique angles are dropped in this stub and only the projection is kept, whereas HPS
		/// stores both angles along with an oblique projection.
		/// </summary>
		public CameraKit SetProjection(Camera.Projection p, float obliqueY, float obliqueX = 0) => SetProjection(p);
		public CameraKit SetNearLimit(float limit) => Put<CameraKit>("NearLimit", limit);
		public bool ShowPosition(out Point p) => Show("Position", out p);
		public bool ShowTarget(out Point p) => Show("Target", out p);
		public bool ShowUpVector(out Vector u) => Show("UpVector", out u);
		public bool ShowField(out float width, out float height) { height = Get("FieldHeight", 2f); return Show("FieldWidth", out width); }
		public bool ShowWidth(out float width) => Show("FieldWidth", out width);
		public bool ShowHeight(out float height) => Show("FieldHeight", out height);
		public bool ShowProjection(out Camera.Projection p) => Show("Projection", out p);
		/// <summary>
		/// Both oblique angles always come back as zero here, unlike HPS, which reports the angles
		/// that were set.
		/// </summary>
		public bool ShowProjection(out Camera.Projection p, out float obliqueY, out float obliqueX) { obliqueX = obliqueY = 0; return Show("Projection", out p); }
		public bool ShowNearLimit(out float limit) => Show("NearLimit", out limit);

		internal Point Pos => Get("Position", new Point());
		internal Point Tar => Get("Target", new Point());
		internal Vector Up => Get("UpVector", new Vector(0, 1, 0));
		private void Frame(out Vector fwd, out Vector right, out Vector up)
		{
			fwd = (Tar - Pos); fwd.Normalize();
			right = fwd.Cross(Up); right.Normalize();
			up = right.Cross(fwd); up.Normalize();
		}

		/// <summary>Moves position and target together along the camera's right, up and forward axes.</summary>
		public CameraKit Dolly(float x, float y, float z)
		{
			Frame(out var f, out var r, out var u);
			var d = r * x + u * y + f * z;
			v["Position"] = Pos + d; v["Target"] = Tar + d;
			return this;
		}
		/// <summary>Turns the position about the target: theta (degrees) about the up axis, phi about the right axis.</summary>
		public CameraKit Orbit(float theta, float phi)
		{
			Frame(out var f, out var r, out var u);
			var off = Pos - Tar;
			off = Rotate(off, u, theta); var r2 = Rotate(r, u, theta);
			off = Rotate(off, r2, -phi); var u2 = Rotate(u, r2, -phi);
			v["Position"] = Tar + off; v["UpVector"] = u2;
			return this;
		}
		public CameraKit Roll(float theta) { Frame(out var f, out var r, out var u); v["UpVector"] = Rotate(u, f, theta); return this; }
		public CameraKit Zoom(float zoom)
		{
			if (zoom > 0) { v["FieldWidth"] = Get("FieldWidth", 2f) / zoom; v["FieldHeight"] = Get("FieldHeight", 2f) / zoom; }
			return this;
		}
		private static Vector Rotate(Vector vec, Vector axis, float degrees)
		{
			var a = degrees * Math.PI / 180; axis.Normalize();
			float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
			return vec * c + axis.Cross(vec) * s + axis * (axis.Dot(vec) * (1 - c));
		}

		/// <summary>World to window ([-1,1] across the field), looking from the position at the target.</summary>
		internal Point WorldToWindow(Point p)
		{
			Frame(out var f, out var r, out var u);
			var d = p - Tar;
			return new Point(d.Dot(r) / (Get("FieldWidth", 2f) / 2), d.Dot(u) / (Get("FieldHeight", 2f) / 2), 0.5f - d.Dot(f) / Math.Max(1e-6f, (Tar - Pos).Length() * 2));
		}
		internal Point WindowToWorld(Point w)
		{
			Frame(out var f, out var r, out var u);
			var depth = (0.5f - w.z) * Math.Max(1e-6f, (Tar - Pos).Length() * 2);
			return Tar + r * (w.x * Get("FieldWidth", 2f) / 2) + u * (w.y * Get("FieldHeight", 2f) / 2) + f * depth;
		}
	}

	public class BoundingKit : Kit
	{
		public BoundingKit() { }
		public BoundingKit(BoundingKit other) : base(other) { }
		public BoundingKit SetVolume(SimpleSphere sphere) => Put<BoundingKit>("Sphere", sphere).Put<BoundingKit>("Cuboid", new SimpleCuboid(sphere.center - new Vector(sphere.radius, sphere.radius, sphere.radius), sphere.center + new Vector(sphere.radius, sphere.radius, sphere.radius)));
		public BoundingKit SetVolume(SimpleCuboid cuboid) => Put<BoundingKit>("Cuboid", cuboid).Put<BoundingKit>("Sphere", new SimpleSphere(new Point((cuboid.min.x + cuboid.max.x) / 2, (cuboid.min.y + cuboid.max.y) / 2, (cuboid.min.z + cuboid.max.z) / 2), cuboid.DiagonalLength() / 2));
		public BoundingKit SetVolume(SimpleSphere sphere, SimpleCuboid cuboid) => Put<BoundingKit>("Sphere", sphere).Put<BoundingKit>("Cuboid", cuboid);
		public BoundingKit SetExclusion(bool exclusion) => Put<BoundingKit>("Exclusion", exclusion);
		public bool ShowVolume(out SimpleSphere sphere, out SimpleCuboid cuboid)
		{
			cuboid = Get<SimpleCuboid>("Cuboid");
			return Show("Sphere", out sphere) && cuboid != null;
		}
		public BoundingKit Merge(BoundingKit other)
		{
			if (other == null || !other.ShowVolume(out var s, out var c)) return this;
			if (!ShowVolume(out var s0, out var c0)) return SetVolume(new SimpleCuboid(c.min, c.max));
			return SetVolume(new SimpleCuboid(c0.min, c0.max).Merge(c));
		}
	}

	/// <summary>A 4x4 matrix kept row-major as 16 floats, translation in elements 12-14 (points are row vectors).</summary>
	public class MatrixKit : Kit
	{
		internal float[] elements = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
		public MatrixKit() { }
		public MatrixKit(float[] e) { if (e != null && e.Length == 16) elements = e.ToArray(); }
		public MatrixKit(MatrixKit other) { elements = other.elements.ToArray(); }
		public MatrixKit SetElements(float[] e) { elements = e.ToArray(); return this; }
		public bool ShowElements(out float[] e) { e = elements.ToArray(); return true; }
		public MatrixKit Multiply(MatrixKit b)
		{
			var r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i * 4 + j] += elements[i * 4 + k] * b.elements[k * 4 + j];
			return new MatrixKit(r);
		}
		public Point Transform(Point p) => new Point(
			p.x * elements[0] + p.y * elements[4] + p.z * elements[8] + elements[12],
			p.x * elements[1] + p.y * elements[5] + p.z * elements[9] + elements[13],
			p.x * elements[2] + p.y * elements[6] + p.z * elements[10] + elements[14]);
		public Vector Transform(Vector p) => new Vector(
			p.x * elements[0] + p.y * elements[4] + p.z * elements[8],
			p.x * elements[1] + p.y * elements[5] + p.z * elements[9],
			p.x * elements[2] + p.y * elements[6] + p.z * elements[10]);
		public Point[] Transform(Point[] ps) => ps.Select(Transform).ToArray();
		public static MatrixKit operator *(MatrixKit a, MatrixKit b) => a.Multiply(b);
	}

	public class GlyphKit : Kit
	{
		public GlyphKit() { }
		public static GlyphKit GetDefault(Glyph.Default glyph) => new GlyphKit().Put<GlyphKit>("Default", glyph);
		public GlyphKit SetRadius(sbyte radius) => Put<GlyphKit>("Radius", radius);
		public GlyphKit SetElements(GlyphElement[] e) => Put<GlyphKit>("Elements", e);
		public bool ShowElements(out GlyphElement[] e) => Show("Elements", out e);
		public bool ShowRadius(out sbyte radius) => Show("Radius", out radius);
		public bool ShowOffset(out GlyphPoint offset) => Show("Offset", out offset);
	}

	public class LinePatternParallelKit : Kit
	{
		public LinePatternParallelKit() { }
		/// <summary>
		/// The units argument is ignored, so only the weight value is stored; HPS keeps the units
		/// with the weight.
		/// </summary>
		public LinePatternParallelKit SetWeight(float weight, LinePattern.SizeUnits units) => Put<LinePatternParallelKit>("Weight", weight);
		public LinePatternParallelKit SetBody(LinePatternElement[] body) => Put<LinePatternParallelKit>("Body", body);
		/// <summary>
		/// Units are always reported as pixels, whatever was set, unlike HPS, which reports the
		/// stored units.
		/// </summary>
		public bool ShowOffset(out float offset, out LinePattern.SizeUnits units) { units = LinePattern.SizeUnits.Pixels; return Show("Offset", out offset); }
		public bool ShowContinuous(out bool state) => Show("Continuous", out state);
		public bool ShowAbsoluteLength(out bool s) => Show("AbsoluteLength", out s);
		public bool ShowAbsoluteWeight(out bool s) => Show("AbsoluteWeight", out s);
	}

	public class LinePatternElement : Object { }
	public class BlankLinePatternElement : LinePatternElement
	{
		/// <summary>
		/// This setter stores neither size nor units and only returns the element; HPS keeps both
		/// on the element.
		/// </summary>
		public BlankLinePatternElement SetSize(float size, LinePattern.SizeUnits units) => this;
	}
	public class GlyphElement : Object
	{
		/// <summary>
		/// Always returns false with default values in this stub, whereas HPS reports the colour
		/// and fill stored on the element.
		/// </summary>
		public bool ShowColor(out Glyph.ColorSource source, out byte index, out RGBAColor color) { source = Glyph.ColorSource.Default; index = 0; color = new RGBAColor(1f); return false; }
		public bool ShowFill(out Glyph.Fill fill) { fill = Glyph.Fill.None; return false; }
	}
	public struct GlyphPoint { public sbyte x, y; public GlyphPoint(sbyte x, sbyte y) { this.x = x; this.y = y; } }
	public class SolidLinePatternElement : LinePatternElement
	{
		/// <summary>
		/// Colour and size are discarded here, unlike HPS, which stores them on the solid element.
		/// </summary>
		public SolidLinePatternElement SetColor(RGBAColor c) => this;
		public SolidLinePatternElement SetSize(float size, LinePattern.SizeUnits units) => this;
	}

	public class LinePatternKit : Kit
	{
		public LinePatternKit() { }
		public static LinePatternKit GetDefault(LinePattern.Default pattern) => new LinePatternKit().Put<LinePatternKit>("Default", pattern);
		public LinePatternKit SetParallels(LinePatternParallelKit[] parallels) => Put<LinePatternKit>("Parallels", parallels);
		public LinePatternKit SetParallels(LinePatternParallelKit parallel) => SetParallels(new[] { parallel });
		public bool ShowParallels(out LinePatternParallelKit[] parallels) => Show("Parallels", out parallels);
		public bool ShowJoin(out LinePattern.Join join) => Show("Join", out join);
	}

	public class ImageKit : Kit
	{
		public ImageKit() { }
		public ImageKit SetSize(uint width, uint height) => Put<ImageKit>("Width", width).Put<ImageKit>("Height", height);
		public ImageKit SetData(byte[] data) => Put<ImageKit>("Data", data.ToArray());
		/// <summary>
		/// The count is ignored and the whole array is copied, whereas HPS takes the given count of
		/// bytes from the data.
		/// </summary>
		public ImageKit SetData(ulong count, byte[] data) => SetData(data);
		public ImageKit SetFormat(Image.Format format) => Put<ImageKit>("Format", format);
		public bool ShowSize(out uint width, out uint height) { height = Get("Height", 0u); return Show("Width", out width); }
		public bool ShowData(out byte[] data) => Show("Data", out data);
		public bool ShowFormat(out Image.Format format) => Show("Format", out format);
		public bool ShowCompressionQuality(out float quality) => Show("Quality", out quality);
		public bool ShowDownSampling(out bool state) => Show("DownSampling", out state);
		public ImageKit Convert(Image.Format format) { var k = new ImageKit(); k.v = new Dictionary<string, object>(v); k.v["Format"] = format; return k; }
	}

	public class TextureOptionsKit : Kit
	{
		public TextureOptionsKit() { }
		public TextureOptionsKit SetParameterizationSource(Material.Texture.Parameterization p) => Put<TextureOptionsKit>("Parameterization", p);
		public bool ShowDecal(out bool s) => Show("Decal", out s);
		public bool ShowTransformMatrix(out MatrixKit m) => Show("Transform", out m);
		public bool ShowDownSampling(out bool s) => Show("DownSampling", out s);
		public bool ShowModulation(out bool s) => Show("Modulation", out s);
		public bool ShowParameterOffset(out ulong o) => Show("ParameterOffset", out o);
		public bool ShowParameterizationSource(out Material.Texture.Parameterization p) => Show("Parameterization", out p);
		public bool ShowTiling(out Material.Texture.Tiling t) => Show("Tiling", out t);
		public bool ShowInterpolationFilter(out Material.Texture.Interpolation f) => Show("Interpolation", out f);
		public bool ShowDecimationFilter(out Material.Texture.Decimation f) => Show("Decimation", out f);
	}

	public class HighlightOptionsKit : Kit
	{
		public HighlightOptionsKit() { }
		public HighlightOptionsKit(string styleName) { v["StyleName"] = styleName; }
		public HighlightOptionsKit(HighlightOptionsKit other) : base(other) { }
		public HighlightOptionsKit SetStyleName(string name) => Put<HighlightOptionsKit>("StyleName", name);
		public HighlightOptionsKit SetOverlay(Drawing.Overlay overlay) => Put<HighlightOptionsKit>("Overlay", overlay);
		public bool ShowStyleName(out string name) => Show("StyleName", out name);
	}

	public class OffScreenWindowOptionsKit : Kit
	{
		public OffScreenWindowOptionsKit() { }
		public OffScreenWindowOptionsKit SetDriver(Window.Driver driver) => Put<OffScreenWindowOptionsKit>("Driver", driver);
		public OffScreenWindowOptionsKit SetAntiAliasCapable(bool state, uint samples = 4) => Put<OffScreenWindowOptionsKit>("AntiAlias", state).Put<OffScreenWindowOptionsKit>("Samples", samples);
		public OffScreenWindowOptionsKit SetHardwareResident(bool state) => Put<OffScreenWindowOptionsKit>("HardwareResident", state);
		/// <summary>
		/// The quality argument is not stored in this stub; HPS keeps it with the native format.
		/// </summary>
		public OffScreenWindowOptionsKit SetNativeFormat(Window.ImageFormat format, float quality = 1f) => Put<OffScreenWindowOptionsKit>("NativeFormat", format);
		public bool ShowDriver(out Window.Driver driver) => Show("Driver", out driver);
	}

	public class SelectionOptionsKit : Kit
	{
		public SelectionOptionsKit() { v["Level"] = Selection.Level.Entity; v["Proximity"] = 0f; }
		public SelectionOptionsKit SetLevel(Selection.Level level) => Put<SelectionOptionsKit>("Level", level);
		public SelectionOptionsKit SetProximity(float proximity) => Put<SelectionOptionsKit>("Proximity", proximity);
		public SelectionOptionsKit SetSorting(bool state) => Put<SelectionOptionsKit>("Sorting", state);
		public SelectionOptionsKit SetSorting(Selection.Sorting sorting) => Put<SelectionOptionsKit>("Sorting", sorting);
		public SelectionOptionsKit SetAlgorithm(Selection.Algorithm a) => Put<SelectionOptionsKit>("Algorithm", a);
		public SelectionOptionsKit SetGranularity(Selection.Granularity g) => Put<SelectionOptionsKit>("Granularity", g);
		public SelectionOptionsKit SetInternalLimit(ulong limit) => Put<SelectionOptionsKit>("InternalLimit", limit);
		public SelectionOptionsKit SetRelatedLimit(ulong limit) => Put<SelectionOptionsKit>("RelatedLimit", limit);
		public SelectionOptionsKit SetDeferralExtent(uint pixels) => Put<SelectionOptionsKit>("DeferralExtent", pixels);
	}

	public class SearchOptionsKit : Kit
	{
		internal Search.Type[] Criteria = { Search.Type.Everything };
		internal Search.Space Space = Search.Space.SegmentOnly;
		public SearchOptionsKit() { }
		public SearchOptionsKit SetCriteria(Search.Type type) { Criteria = new[] { type }; return this; }
		public SearchOptionsKit SetCriteria(Search.Type[] types) { Criteria = types.ToArray(); return this; }
		public SearchOptionsKit SetSearchSpace(Search.Space space) { Space = space; return this; }
		public SearchOptionsKit SetBehavior(Search.Behavior behavior) => Put<SearchOptionsKit>("Behavior", behavior);
	}

	public class VisibilityKit : Kit
	{
		public VisibilityKit() { }
		public VisibilityKit SetFaces(bool s) => Put<VisibilityKit>("Faces", s);
		public VisibilityKit SetEdges(bool s) => Put<VisibilityKit>("Edges", s);
		public VisibilityKit SetLines(bool s) => Put<VisibilityKit>("Lines", s);
		public VisibilityKit SetText(bool s) => Put<VisibilityKit>("Text", s);
		internal void ApplyTo(Node n) { foreach (var kv in v) n.Set("Visibility." + kv.Key, kv.Value); }
	}

	public class MaterialMappingKit : Kit
	{
		public MaterialMappingKit() { }
		public MaterialMappingKit SetFaceColor(RGBAColor c) => Put<MaterialMappingKit>("FaceColor", c);
		public MaterialMappingKit SetLineColor(RGBAColor c) => Put<MaterialMappingKit>("LineColor", c);
		public MaterialMappingKit SetEdgeColor(RGBAColor c) => Put<MaterialMappingKit>("EdgeColor", c);
		internal void ApplyTo(Node n) { foreach (var kv in v) n.Set("Material." + kv.Key, kv.Value); }
	}
}
