// Stand-in for HOOPS Visualize (HPS): geometry keys and the kits that describe them. A geometry key keeps its kit
// in the segment tree; edits change that kit; nothing is tessellated or drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HPS
{
	public class GeometryKey : Key
	{
		public GeometryKey() { }
		public GeometryKey(Key other) : base(other) { }
		public bool ShowBounding(out BoundingKit bounding) { bounding = Bounds.Compute(node); return true; }
	}

	/// <summary>A kit: a bag of named settings, copied by value.</summary>
	public class Kit : Object
	{
		internal Dictionary<string, object> v = new Dictionary<string, object>();
		public Kit() { }
		internal Kit(Kit other) { if (other != null) v = new Dictionary<string, object>(other.v); }
		internal T Put<T>(string name, object value) where T : Kit { v[name] = value; return (T)this; }
		internal T Get<T>(string name, T def = default(T)) => v.TryGetValue(name, out var o) && o is T t ? t : def;
		internal bool Show<T>(string name, out T value)
		{
			if (v.TryGetValue(name, out var o) && o is T t) { value = t; return true; }
			value = default(T);
			return false;
		}
		internal T Drop<T>(string name) where T : Kit { v.Remove(name); return (T)this; }
		public override HPS.Type Type() => HPS.Type.GenericKey;
		public override bool Empty() => v.Count == 0;
		public void Set(Kit other) { v = new Dictionary<string, object>(other.v); }
		public void Show(out Kit other) { other = (Kit)MemberwiseClone(); other.v = new Dictionary<string, object>(v); }
		internal Point[] Points => Get("Points", new Point[0]);
	}

	public class ShellKit : Kit
	{
		public ShellKit() { }
		public ShellKit(ShellKit other) : base(other) { }
		public ShellKit SetPoints(Point[] points) => Put<ShellKit>("Points", points.ToArray());
		public ShellKit SetPoints(ulong count, Point[] points) => SetPoints(points.Take((int)count).ToArray());
		public ShellKit SetFacelist(int[] faceList) => Put<ShellKit>("Facelist", faceList.ToArray());
		public ShellKit SetFacelist(ulong count, int[] faceList) => SetFacelist(faceList.Take((int)count).ToArray());
		public bool ShowPoints(out Point[] points) => Show("Points", out points);
		public bool ShowFacelist(out int[] faceList) => Show("Facelist", out faceList);
		/// <summary>
		/// Each ByRange and ByList setter in this stub ignores the start index and the vertex or
		/// face list, and stores the given array as the whole set, replacing any earlier one. HPS
		/// applies the values only to the vertices or faces named and keeps the values on the rest.
		/// </summary>
		public ShellKit SetVertexNormalsByRange(ulong start, Vector[] normals) => Put<ShellKit>("VertexNormals", normals);
		public ShellKit SetVertexRGBColorsByRange(ulong start, RGBColor[] colors) => Put<ShellKit>("VertexColors", colors);
		/// <summary>
		/// Stores count copies of the color as the whole vertex color set, whatever start is.
		/// </summary>
		public ShellKit SetVertexRGBColorsByRange(ulong start, ulong count, RGBColor color) => Put<ShellKit>("VertexColors", Enumerable.Repeat(color, (int)count).ToArray());
		public ShellKit SetVertexRGBColorsByList(ulong[] vertices, RGBColor[] colors) => Put<ShellKit>("VertexColors", colors);
		/// <summary>
		/// Stores a one-element array and ignores the vertex list, unlike HPS, which gives that
		/// color to each listed vertex.
		/// </summary>
		public ShellKit SetVertexRGBColorsByList(ulong[] vertices, RGBColor color) => Put<ShellKit>("VertexColors", new[] { color });
		public ShellKit SetVertexRGBAColorsByRange(ulong start, RGBAColor[] colors) => Put<ShellKit>("VertexColors", colors);
		public ShellKit SetFaceRGBColorsByRange(ulong start, RGBColor[] colors) => Put<ShellKit>("FaceColors", colors);
		public ShellKit SetFaceNormalsByRange(ulong start, Vector[] normals) => Put<ShellKit>("FaceNormals", normals);
		public ShellKit SetVertexParametersByList(ulong[] vertices, float[] parameters) => Put<ShellKit>("VertexParameters", parameters);
		public ShellKit UnsetVertexColors() => Drop<ShellKit>("VertexColors");
		public ulong GetPointCount() => (ulong)Points.Length;
		public ulong GetFaceCount()
		{
			var fl = Get("Facelist", new int[0]);
			ulong n = 0;
			for (int i = 0; i < fl.Length; i += Math.Abs(fl[i]) + 1) n++;
			return n;
		}
	}

	public class ShellKey : GeometryKey
	{
		public ShellKey() { }
		public ShellKey(Key other) : base(other) { }
		internal ShellKit K => node?.Data as ShellKit ?? (ShellKit)(node.Data = new ShellKit());
		public ShellKey Consume(ShellKit kit) { node.Data = new ShellKit(kit); return this; }
		public ShellKey Set(ShellKit kit) => Consume(kit);
		public void Show(out ShellKit kit) { kit = new ShellKit(K); }
		public ulong GetPointCount() => K.GetPointCount();
		public ulong GetFaceCount() => K.GetFaceCount();
		public ShellKey SetPoints(Point[] points) { K.SetPoints(points); return this; }
		public bool ShowPoints(out Point[] points) => K.ShowPoints(out points);
		public bool ShowPointsByList(ulong[] indices, ref Point[] points) { var all = K.Points; points = indices.Where(i => i < (ulong)all.Length).Select(i => all[i]).ToArray(); return points.Length > 0; }
		public ShellKey SetFacelist(int[] faceList) { K.SetFacelist(faceList); return this; }
		public bool ShowFacelist(out int[] faceList) => K.ShowFacelist(out faceList);
		public ShellKey EditPointsByInsertion(ulong offset, Point[] points)
		{
			var l = K.Points.ToList(); l.InsertRange((int)Math.Min(offset, (ulong)l.Count), points); K.SetPoints(l.ToArray()); return this;
		}
		public ShellKey EditPointsByInsertion(ulong offset, ulong count, Point[] points) => EditPointsByInsertion(offset, points.Take((int)count).ToArray());
		public ShellKey EditPointsByDeletion(ulong offset, ulong count)
		{
			var l = K.Points.ToList(); if (offset < (ulong)l.Count) l.RemoveRange((int)offset, (int)Math.Min(count, (ulong)l.Count - offset)); K.SetPoints(l.ToArray()); return this;
		}
		public ShellKey EditPointsByReplacement(ulong offset, Point[] points)
		{
			var l = K.Points; for (int i = 0; i < points.Length && (int)offset + i < l.Length; i++) l[(int)offset + i] = points[i]; return this;
		}
		public ShellKey SetVertexNormalsByRange(ulong start, Vector[] normals) { K.SetVertexNormalsByRange(start, normals); return this; }
		public ShellKey SetFaceNormalsByRange(ulong start, Vector[] normals) { K.SetFaceNormalsByRange(start, normals); return this; }
		public ShellKey SetVertexRGBColorsByRange(ulong start, RGBColor[] colors) { K.SetVertexRGBColorsByRange(start, colors); return this; }
		public ShellKey SetVertexRGBColorsByRange(ulong start, ulong count, RGBColor color) { K.SetVertexRGBColorsByRange(start, count, color); return this; }
		public ShellKey SetVertexRGBColorsByList(ulong[] vertices, RGBColor[] colors) { K.SetVertexRGBColorsByList(vertices, colors); return this; }
		public ShellKey SetVertexRGBColorsByList(ulong[] vertices, RGBColor color) { K.SetVertexRGBColorsByList(vertices, color); return this; }
		/// <summary>
		/// The apply argument is ignored in this stub, so the colors are never limited to faces or
		/// edges as HPS does.
		/// </summary>
		public ShellKey SetVertexRGBAColorsByRange(ulong start, RGBAColor[] colors, Shell.Component apply = Shell.Component.Faces) { K.SetVertexRGBAColorsByRange(start, colors); return this; }
		public ShellKey SetFaceRGBColorsByRange(ulong start, RGBColor[] colors) { K.SetFaceRGBColorsByRange(start, colors); return this; }
		public ShellKey SetVertexParametersByList(ulong[] vertices, float[] parameters) { K.SetVertexParametersByList(vertices, parameters); return this; }
		public ShellKey UnsetVertexColors() { K.UnsetVertexColors(); return this; }
		/// <summary>
		/// Normals come from each face's first three points; normals set with SetFaceNormalsByRange
		/// are not consulted, though in HPS the net normals include explicitly set ones. Faces with
		/// fewer than three points are skipped, so the result can be shorter than the range.
		/// </summary>
		public bool ShowNetFaceNormalsByRange(ulong start, long count, ref Vector[] normals)
		{
			var pts = K.Points; var fl = K.Get("Facelist", new int[0]);
			var list = new List<Vector>(); long f = 0;
			for (int i = 0; i < fl.Length; i += Math.Abs(fl[i]) + 1, f++)
			{
				if ((ulong)f < start || (count >= 0 && f >= (long)start + count) || fl[i] < 3) continue;
				var a = pts[fl[i + 1]]; var b = pts[fl[i + 2]]; var c = pts[fl[i + 3]];
				list.Add((b - a).Cross(c - a).Normalize());
			}
			normals = list.ToArray();
			return normals.Length > 0;
		}
	}

	public class LineKit : Kit
	{
		public LineKit() { }
		public LineKit(LineKit other) : base(other) { }
		public LineKit SetPoints(Point[] points) => Put<LineKit>("Points", points.ToArray());
		public LineKit SetPoints(ulong count, Point[] points) => SetPoints(points.Take((int)count).ToArray());
		public bool ShowPoints(out Point[] points) => Show("Points", out points);
		public ulong GetPointCount() => (ulong)Points.Length;
		public LineKit SetPointCoordinateSpace(Line.CoordinateSpace[] spaces) => Put<LineKit>("PointSpaces", spaces);
	}

	public class LineKey : GeometryKey
	{
		public LineKey() { }
		public LineKey(Key other) : base(other) { }
		internal LineKit K => node?.Data as LineKit ?? (LineKit)(node.Data = new LineKit());
		public LineKey Set(LineKit kit) { node.Data = new LineKit(kit); return this; }
		public void Show(out LineKit kit) { kit = new LineKit(K); }
		public LineKey SetPoints(Point[] points) { K.SetPoints(points); return this; }
		public bool ShowPointsByList(ulong[] indices, ref Point[] points) { var all = K.Points; points = indices.Where(i => i < (ulong)all.Length).Select(i => all[i]).ToArray(); return points.Length > 0; }
		public LineKey SetPoints(ulong count, Point[] points) { K.SetPoints(count, points); return this; }
		public bool ShowPoints(out Point[] points) => K.ShowPoints(out points);
		public ulong GetPointCount() => K.GetPointCount();
		public LineKey EditPointsByReplacement(ulong offset, Point[] points) { var l = K.Points; for (int i = 0; i < points.Length && (int)offset + i < l.Length; i++) l[(int)offset + i] = points[i]; return this; }
		public LineKey EditPointsByInsertion(ulong offset, Point[] points) { var l = K.Points.ToList(); l.InsertRange((int)Math.Min(offset, (ulong)l.Count), points); K.SetPoints(l.ToArray()); return this; }
		public LineKey EditPointsByDeletion(ulong offset, ulong count) { var l = K.Points.ToList(); if (offset < (ulong)l.Count) l.RemoveRange((int)offset, (int)Math.Min(count, (ulong)l.Count - offset)); K.SetPoints(l.ToArray()); return this; }
	}

	public class PolygonKit : Kit
	{
		public PolygonKit() { }
		public PolygonKit(PolygonKit other) : base(other) { }
		public PolygonKit SetPoints(Point[] points) => Put<PolygonKit>("Points", points.ToArray());
		public bool ShowPoints(out Point[] points) => Show("Points", out points);
	}

	public class PolygonKey : GeometryKey
	{
		public PolygonKey() { }
		public PolygonKey(Key other) : base(other) { }
		internal PolygonKit K => node?.Data as PolygonKit ?? (PolygonKit)(node.Data = new PolygonKit());
		public PolygonKey Set(PolygonKit kit) { node.Data = new PolygonKit(kit); return this; }
		public void Show(out PolygonKit kit) { kit = new PolygonKit(K); }
		public PolygonKey SetPoints(Point[] points) { K.SetPoints(points); return this; }
		public bool ShowPointsByList(ulong[] indices, ref Point[] points) { var all = K.Points; points = indices.Where(i => i < (ulong)all.Length).Select(i => all[i]).ToArray(); return points.Length > 0; }
		public PolygonKey SetPoints(ulong count, Point[] points) => SetPoints(points.Take((int)count).ToArray());
		public bool ShowPoints(out Point[] points) => K.ShowPoints(out points);
		public ulong GetPointCount() => (ulong)K.Points.Length;
		public PolygonKey EditPointsByInsertion(ulong offset, Point[] points) { var l = K.Points.ToList(); l.InsertRange((int)Math.Min(offset, (ulong)l.Count), points); K.SetPoints(l.ToArray()); return this; }
		public PolygonKey EditPointsByDeletion(ulong offset, ulong count) { var l = K.Points.ToList(); if (offset < (ulong)l.Count) l.RemoveRange((int)offset, (int)Math.Min(count, (ulong)l.Count - offset)); K.SetPoints(l.ToArray()); return this; }
	}

	public class TextKit : Kit
	{
		public TextKit() { }
		public TextKit(TextKit other) : base(other) { }
		public TextKit SetPosition(Point p) => Put<TextKit>("Position", p);
		public TextKit SetText(string text) => Put<TextKit>("Text", text);
		public TextKit SetColor(RGBAColor c) => Put<TextKit>("Color", c);
		public TextKit SetSize(float size, Text.SizeUnits units) => Put<TextKit>("Size", size).Put<TextKit>("SizeUnits", units);
		public TextKit SetFont(string font) => Put<TextKit>("Font", font);
		public TextKit SetAlignment(Text.Alignment a) => Put<TextKit>("Alignment", a);
		public TextKit SetAlignment(Text.Alignment a, Text.ReferenceFrame f) => SetAlignment(a).Put<TextKit>("ReferenceFrame", f);
		public TextKit SetPreference(Text.Preference p) => Put<TextKit>("Preference", p);
		/// <summary>
		/// Only the larger preference is kept; the cutoff, its units and the smaller preference are
		/// dropped, so the stub never switches on size as HPS does.
		/// </summary>
		public TextKit SetPreference(float cutoff, Text.SizeUnits units, Text.Preference smaller, Text.Preference larger) => Put<TextKit>("Preference", larger);
		public TextKit SetBackground(bool state) => Put<TextKit>("Background", state);
		/// <summary>
		/// The shape argument is ignored in this stub; only the on or off state is stored.
		/// </summary>
		public TextKit SetBackground(bool state, string shape) => Put<TextKit>("Background", state);
		public bool ShowText(out string text) => Show("Text", out text);
		public bool ShowPosition(out Point p) => Show("Position", out p);
		public bool ShowSize(out float size, out Text.SizeUnits units) { units = Get("SizeUnits", Text.SizeUnits.Points); return Show("Size", out size); }
	}

	public class TextKey : GeometryKey
	{
		public TextKey() { }
		public TextKey(Key other) : base(other) { }
		internal TextKit K => node?.Data as TextKit ?? (TextKit)(node.Data = new TextKit());
		public TextKey Set(TextKit kit) { node.Data = new TextKit(kit); return this; }
		public void Show(out TextKit kit) { kit = new TextKit(K); }
		public TextKey SetText(string text) { K.SetText(text); return this; }
		public TextKey SetPosition(Point p) { K.SetPosition(p); return this; }
		public TextKey SetColor(RGBAColor c) { K.SetColor(c); return this; }
		public TextKey SetSize(float size, Text.SizeUnits units) { K.SetSize(size, units); return this; }
		public TextKey SetAlignment(Text.Alignment a) { K.SetAlignment(a); return this; }
		public TextKey SetAlignment(Text.Alignment a, Text.ReferenceFrame f) { K.SetAlignment(a, f); return this; }
		public TextKey SetFont(string font) { K.SetFont(font); return this; }
		public bool ShowText(out string text) => K.ShowText(out text);
		public bool ShowPosition(out Point p) => K.ShowPosition(out p);
		public bool ShowSize(out float size, out Text.SizeUnits units) => K.ShowSize(out size, out units);
	}

	public class MarkerKit : Kit
	{
		public MarkerKit() { }
		public MarkerKit(MarkerKit other) : base(other) { }
		public MarkerKit SetPoint(Point p) => Put<MarkerKit>("Point", p);
	}

	public class MarkerKey : GeometryKey
	{
		public MarkerKey() { }
		public MarkerKey(Key other) : base(other) { }
		internal MarkerKit K => node?.Data as MarkerKit ?? (MarkerKit)(node.Data = new MarkerKit());
		public MarkerKey SetPoint(Point p) { K.SetPoint(p); return this; }
	}

	public class CircleKit : Kit
	{
		public CircleKit() { }
		public CircleKit(CircleKit other) : base(other) { }
		public CircleKit SetCenter(Point p) => Put<CircleKit>("Center", p);
		public CircleKit SetRadius(float r) => Put<CircleKit>("Radius", r);
		public CircleKit SetNormal(Vector n) => Put<CircleKit>("Normal", n);
		public bool ShowRadius(out float r) => Show("Radius", out r);
	}

	public class CircleKey : GeometryKey
	{
		public CircleKey() { }
		public CircleKey(Key other) : base(other) { }
		internal CircleKit K => node?.Data as CircleKit ?? (CircleKit)(node.Data = new CircleKit());
		public CircleKey Set(CircleKit kit) { node.Data = new CircleKit(kit); return this; }
		public void Show(out CircleKit kit) { kit = new CircleKit(K); }
		public CircleKey SetCenter(Point p) { K.SetCenter(p); return this; }
		public CircleKey SetRadius(float r) { K.SetRadius(r); return this; }
		public CircleKey SetNormal(Vector n) { K.SetNormal(n); return this; }
		public bool ShowRadius(out float r) => K.ShowRadius(out r);
	}

	public class EllipseKit : Kit
	{
		public EllipseKit() { }
		public EllipseKit(EllipseKit other) : base(other) { }
		public EllipseKit SetCenter(Point p) => Put<EllipseKit>("Center", p);
		public EllipseKit SetMajor(Point p) => Put<EllipseKit>("Major", p);
		public EllipseKit SetMinor(Point p) => Put<EllipseKit>("Minor", p);
	}

	public class EllipseKey : GeometryKey
	{
		public EllipseKey() { }
		public EllipseKey(Key other) : base(other) { }
		internal EllipseKit K => node?.Data as EllipseKit ?? (EllipseKit)(node.Data = new EllipseKit());
		public EllipseKey Set(EllipseKit kit) { node.Data = new EllipseKit(kit); return this; }
		public void Show(out EllipseKit kit) { kit = new EllipseKit(K); }
		public EllipseKey SetCenter(Point p) { K.SetCenter(p); return this; }
		public EllipseKey SetMajor(Point p) { K.SetMajor(p); return this; }
		public EllipseKey SetMinor(Point p) { K.SetMinor(p); return this; }
	}

	public class SphereKit : Kit
	{
		public SphereKit() { }
		public SphereKit(SphereKit other) : base(other) { }
		public SphereKit SetCenter(Point p) => Put<SphereKit>("Center", p);
		public SphereKit SetRadius(float r) => Put<SphereKit>("Radius", r);
		public bool ShowRadius(out float r) => Show("Radius", out r);
	}

	public class SphereKey : GeometryKey
	{
		public SphereKey() { }
		public SphereKey(Key other) : base(other) { }
		internal SphereKit K => node?.Data as SphereKit ?? (SphereKit)(node.Data = new SphereKit());
		public SphereKey Set(SphereKit kit) { node.Data = new SphereKit(kit); return this; }
		public void Show(out SphereKit kit) { kit = new SphereKit(K); }
		public SphereKey SetCenter(Point p) { K.SetCenter(p); return this; }
		public SphereKey SetRadius(float r) { K.SetRadius(r); return this; }
		public bool ShowRadius(out float r) => K.ShowRadius(out r);
	}

	public class CylinderKit : Kit
	{
		public CylinderKit() { }
		public CylinderKit(CylinderKit other) : base(other) { }
		public CylinderKit SetPoints(Point[] points) => Put<CylinderKit>("Points", points.ToArray());
		public CylinderKit SetRadii(float[] radii) => Put<CylinderKit>("Radii", radii.ToArray());
		public CylinderKit SetCaps(Cylinder.Capping caps) => Put<CylinderKit>("Caps", caps);
		/// <summary>
		/// The apply argument is ignored here and in the overload below, so the colors are never
		/// limited to faces or edges as HPS does.
		/// </summary>
		public CylinderKit SetVertexRGBColorsByList(ulong[] vertices, RGBColor[] colors, Cylinder.Component apply = Cylinder.Component.Faces) => Put<CylinderKit>("VertexColors", colors);
		public CylinderKit SetVertexRGBColorsByRange(ulong start, RGBColor[] colors, Cylinder.Component apply = Cylinder.Component.Faces) => Put<CylinderKit>("VertexColors", colors);
		public bool ShowPoints(out Point[] points) => Show("Points", out points);
	}

	public class CylinderKey : GeometryKey
	{
		public CylinderKey() { }
		public CylinderKey(Key other) : base(other) { }
		internal CylinderKit K => node?.Data as CylinderKit ?? (CylinderKit)(node.Data = new CylinderKit());
		public CylinderKey Set(CylinderKit kit) { node.Data = new CylinderKit(kit); return this; }
		public void Show(out CylinderKit kit) { kit = new CylinderKit(K); }
		public CylinderKey SetPoints(Point[] points) { K.SetPoints(points); return this; }
		public CylinderKey SetRadii(float[] radii) { K.SetRadii(radii); return this; }
		public CylinderKey SetCaps(Cylinder.Capping caps) { K.SetCaps(caps); return this; }
		public CylinderKey SetVertexRGBColorsByList(ulong[] vertices, RGBColor[] colors, Cylinder.Component apply = Cylinder.Component.Faces) { K.SetVertexRGBColorsByList(vertices, colors, apply); return this; }
		public bool ShowPoints(out Point[] points) => K.ShowPoints(out points);
	}

	public class CuttingSectionKit : Kit
	{
		public CuttingSectionKit() { }
		public CuttingSectionKit SetPlanes(Plane[] planes) => Put<CuttingSectionKit>("Planes", planes.ToArray());
		public CuttingSectionKit SetPlanes(Plane plane) => SetPlanes(new[] { plane });
	}

	public class CuttingSectionKey : GeometryKey
	{
		public CuttingSectionKey() { }
		public CuttingSectionKey(Key other) : base(other) { }
		internal CuttingSectionKit K => node?.Data as CuttingSectionKit ?? (CuttingSectionKit)(node.Data = new CuttingSectionKit());
		public CuttingSectionKey SetPlanes(Plane[] planes) { K.SetPlanes(planes); return this; }
	}

	public class DistantLightKit : Kit
	{
		public DistantLightKit() { }
		public DistantLightKit SetDirection(Vector d) => Put<DistantLightKit>("Direction", d);
		public DistantLightKit SetCameraRelative(bool state) => Put<DistantLightKit>("CameraRelative", state);
		public DistantLightKit SetColor(RGBAColor c) => Put<DistantLightKit>("Color", c);
	}

	public class DistantLightKey : GeometryKey
	{
		public DistantLightKey() { }
		public DistantLightKey(Key other) : base(other) { }
		internal DistantLightKit K => node?.Data as DistantLightKit ?? (DistantLightKit)(node.Data = new DistantLightKit());
		public DistantLightKey SetDirection(Vector d) { K.SetDirection(d); return this; }
		public DistantLightKey SetCameraRelative(bool state) { K.SetCameraRelative(state); return this; }
	}

	/// <summary>Bounds of a node's geometry, from the points its kits hold.</summary>
	internal static class Bounds
	{
		public static BoundingKit Compute(Node node)
		{
			var c = new SimpleCuboid(new Point(float.MaxValue, float.MaxValue, float.MaxValue), new Point(float.MinValue, float.MinValue, float.MinValue));
			if (node != null)
			{
				foreach (var n in node.Tree().Concat(node.Tree().Where(x => x.Target != null).SelectMany(x => x.Target.Tree())))
				{
					if (n.Data is Kit kit)
					{
						foreach (var name in new[] { "Points", "Center", "Position", "Point", "Major", "Minor" })
						{
							if (kit.v.TryGetValue(name, out var o))
							{
								if (o is Point[] ps) foreach (var p in ps) c.Merge(p);
								else if (o is Point p) c.Merge(p);
							}
						}
						var r = kit.Get("Radius", 0f);
						if (r > 0 && kit.Show("Center", out Point ctr))
						{
							c.Merge(ctr + new Vector(r, r, r));
							c.Merge(ctr - new Vector(r, r, r));
						}
					}
				}
			}
			var b = new BoundingKit();
			if (c.IsValid())
				b.SetVolume(new SimpleSphere(new Point((c.min.x + c.max.x) / 2, (c.min.y + c.max.y) / 2, (c.min.z + c.max.z) / 2), c.DiagonalLength() / 2), c);
			return b;
		}
	}
}
