// Stand-in for HOOPS Exchange (the A3D C API; not served). A plain stand-in: a model file is a tree of
// A3DEntity objects read from a small JSON description of the PRC tree, e.g.
//   { "Units": "Millimeter", "UnitValue": 1, "Children": [ { "Type": "AsmProductOccurrence", "Name": "Block",
//     "Children": [ { "Type": "AsmPartDefinition", "Children": [ { "Type": "RiBrepModel", "Children": [
//       { "Type": "TopoFace", "Name": "Top", "Surface": "Plane", "Data": [ox,oy,oz, nx,ny,nz, ux,uy,uz, uLen, vLen] },
//       { "Type": "TopoFace", "Surface": "Cylinder", "Data": [ox,oy,oz, ax,ay,az, radius, length] },
//       { "Type": "TopoFace", "Surface": "Sphere", "Data": [cx,cy,cz, radius] } ] },
//       { "Type": "RiPoint", "Name": "P1", "Data": [x,y,z] },
//       { "Type": "MarkupGDT", "Name": "FCF1", "GDT": "Flatness", "Tolerance": 0.05, "Modifier": "Max", "Datums": ["A"] },
//       { "Type": "MarkupDatum", "Name": "Datum (A)" } ] } ] } ] }
// Entities are handed out as pointers (GC handles); surface queries (closest point, boundary point, tessellation)
// work on the bounded plane/cylinder/sphere patches the description gives. Export writes the same description.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public enum A3DStatus { A3D_SUCCESS = 0, A3D_ERROR = -1, A3D_INVALID_DATA_STRUCT_NULL = -3, A3D_LOAD_INVALID_FILE_FORMAT = -10000, A3D_LOAD_CANNOT_ACCESS_CADFILE = -10001, A3D_WRITE_ERROR = -20000 }

public enum A3DEEntityType
{
	kA3DTypeUnknown = 0, kA3DTypeAsmModelFile, kA3DTypeAsmProductOccurrence, kA3DTypeAsmPartDefinition, kA3DTypeRiBrepModel,
	kA3DTypeRiPolyBrepModel, kA3DTypeRiPoint, kA3DTypeTopoBrepData, kA3DTypeTopoConnex, kA3DTypeTopoShell, kA3DTypeTopoFace,
	kA3DTypeTopoLoop, kA3DTypeTopoCoEdge, kA3DTypeTopoEdge, kA3DTypeMkpView, kA3DTypeMkpAnnotationItem, kA3DTypeMarkupGDT,
	kA3DTypeMarkupDatum, kA3DTypeMarkupText,
}

public enum A3DEUnits { kA3DUnitUnknown = -1, kA3DUnitPoint, kA3DUnitInch, kA3DUnitMillimeter, kA3DUnitCentimeter, kA3DUnitPicas, kA3DUnitFoot, kA3DUnitYard, kA3DUnitMeter, kA3DUnitKilometer, kA3DUnitMile }

public enum EA3DGDTType
{
	KEA3DGDTTypeNone = 0, KEA3DGDTTypeStraightness, KEA3DGDTTypeFlatness, KEA3DGDTTypeCircularity, KEA3DGDTTypeCylindricity,
	KEA3DGDTTypeLineProfile, KEA3DGDTTypeSurfaceProfile, KEA3DGDTTypeAngularity, KEA3DGDTTypePerpendicularity,
	KEA3DGDTTypeParallelism, KEA3DGDTTypePosition, KEA3DGDTTypeConcentricity, KEA3DGDTTypeSymmetry,
	KEA3DGDTTypeCircularRunout, KEA3DGDTTypeTotalRunout,
}

public enum EA3DMDGDTModifierType { KEA3DGDTModifierNone = 0, KEA3DGDTModifierMax, KEA3DGDTModifierMin, KEA3DGDTModifierProj, KEA3DGDTModifierFree, KEA3DGDTModifierRfs, KEA3DGDTModifierTangent, KEA3DGDTModifierST }

public enum A3DEMarkupSymbol { A3DEMarkupSymbol_None = 0, A3DEMarkupSymbol_MaterialConditionsMaximum, A3DEMarkupSymbol_MaterialConditionsLeastMaximum, A3DEMarkupSymbol_Diameter }

/// <summary>A 4x4 matrix, column major, translation in 12..14.</summary>
public unsafe struct A3DMatrix4x4
{
	public fixed double m_adM[16];
}

/// <summary>One entity of a loaded model file.</summary>
public class A3DEntity
{
	public A3DEEntityType Type;
	public string Name = "";
	public uint ID;
	public A3DEntity Parent;
	public List<A3DEntity> Children = new List<A3DEntity>();
	public string Surface;
	public double[] Data = new double[0];
	public bool Reversed;
	public JObject Markup;
	/// <summary>Model file only: unit name and size of one unit in millimetres; whether HPS owns it.</summary>
	public string Units;
	public double UnitValue = 1.0;
	public bool OwnedByHPS;
	GCHandle _handle;

	public IntPtr Pointer
	{
		get
		{
			if (!_handle.IsAllocated) _handle = GCHandle.Alloc(this);
			return GCHandle.ToIntPtr(_handle);
		}
	}

	public static A3DEntity FromPointer(IntPtr p) => p == IntPtr.Zero ? null : GCHandle.FromIntPtr(p).Target as A3DEntity;

	public IEnumerable<A3DEntity> Descendants() => Children.SelectMany(c => new[] { c }.Concat(c.Descendants()));

	/// <summary>Frees the handles of this entity and its children.</summary>
	public void Free()
	{
		foreach (var c in Children) c.Free();
		if (_handle.IsAllocated) _handle.Free();
	}
}

/// <summary>The A3D calls the interop layer makes, on the stand-in model.</summary>
public static class A3DStandIn
{
	public static A3DStatus A3DAsmModelFileLoadFromFile(string path, out A3DEntity modelFile)
	{
		modelFile = null;
		if (!File.Exists(path)) return A3DStatus.A3D_LOAD_CANNOT_ACCESS_CADFILE;
		return A3DAsmModelFileLoadFromPrcStream(File.ReadAllBytes(path), out modelFile);
	}

	public static A3DStatus A3DAsmModelFileLoadFromPrcStream(byte[] data, out A3DEntity modelFile)
	{
		modelFile = null;
		try
		{
			var o = JObject.Parse(System.Text.Encoding.UTF8.GetString(data));
			modelFile = Read(o, null);
			modelFile.Type = A3DEEntityType.kA3DTypeAsmModelFile;
			modelFile.Units = (string)o["Units"];
			modelFile.UnitValue = (double?)o["UnitValue"] ?? 1.0;
			return A3DStatus.A3D_SUCCESS;
		}
		catch (JsonException)
		{
			return A3DStatus.A3D_LOAD_INVALID_FILE_FORMAT;
		}
	}

	static A3DEntity Read(JObject o, A3DEntity parent)
	{
		var e = new A3DEntity { Parent = parent, Name = (string)o["Name"] ?? "", Surface = (string)o["Surface"], ID = (uint?)o["ID"] ?? 0, Reversed = (bool?)o["Reversed"] ?? false };
		if (o["Type"] != null) e.Type = (A3DEEntityType)Enum.Parse(typeof(A3DEEntityType), "kA3DType" + (string)o["Type"]);
		if (o["Data"] is JArray d) e.Data = d.Select(x => (double)x).ToArray();
		if (e.Type == A3DEEntityType.kA3DTypeMarkupGDT || e.Type == A3DEEntityType.kA3DTypeMarkupDatum || e.Type == A3DEEntityType.kA3DTypeMarkupText) e.Markup = o;
		if (o["Children"] is JArray ch) foreach (JObject c in ch) e.Children.Add(Read(c, e));
		return e;
	}

	/// <summary>Writes the model file as the description it was read from (with IDs, names and edits).</summary>
	public static byte[] A3DAsmModelFileExportToPrcStream(A3DEntity modelFile)
	{
		var o = Write(modelFile);
		o.Remove("Type");
		o["Units"] = modelFile.Units;
		o["UnitValue"] = modelFile.UnitValue;
		return System.Text.Encoding.UTF8.GetBytes(o.ToString(Formatting.Indented));
	}

	static JObject Write(A3DEntity e)
	{
		var o = e.Markup != null ? (JObject)e.Markup.DeepClone() : new JObject();
		o["Type"] = e.Type.ToString().Substring("kA3DType".Length);
		if (e.Name != "") o["Name"] = e.Name;
		if (e.ID != 0) o["ID"] = e.ID;
		if (e.Surface != null) o["Surface"] = e.Surface;
		if (e.Data.Length > 0) o["Data"] = new JArray(e.Data);
		if (e.Reversed) o["Reversed"] = true;
		o.Remove("Children");
		if (e.Children.Count > 0) o["Children"] = new JArray(e.Children.Select(Write));
		return o;
	}

	public static A3DStatus A3DAsmModelFileExportToFile(A3DEntity modelFile, string path)
	{
		try { File.WriteAllBytes(path, A3DAsmModelFileExportToPrcStream(modelFile)); return A3DStatus.A3D_SUCCESS; }
		catch (IOException) { return A3DStatus.A3D_WRITE_ERROR; }
	}

	// --- surface queries on the bounded patches ---------------------------------------------------------

	static double[] V(double[] d, int i) => new[] { d[i], d[i + 1], d[i + 2] };
	static double[] Add(double[] a, double[] b, double s = 1) => new[] { a[0] + s * b[0], a[1] + s * b[1], a[2] + s * b[2] };
	static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
	static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
	static double[] Unit(double[] a) { var l = Math.Sqrt(Dot(a, a)); return l == 0 ? a : new[] { a[0] / l, a[1] / l, a[2] / l }; }
	static double Clamp(double x, double lo, double hi) => Math.Max(lo, Math.Min(hi, x));

	/// <summary>Closest point on the face patch, its outward normal, and whether it lies on the patch boundary.</summary>
	public static A3DStatus A3DFaceProjectPoint(A3DEntity face, double[] pt, out double[] point, out double[] normal, out bool onBoundary)
	{
		point = normal = null; onBoundary = false;
		if (face?.Surface == null) return A3DStatus.A3D_INVALID_DATA_STRUCT_NULL;
		var d = face.Data;
		const double eps = 1e-9;
		switch (face.Surface)
		{
			case "Plane":
			{
				var o = V(d, 0); var n = Unit(V(d, 3)); var u = Unit(V(d, 6)); var v = Cross(n, u);
				var r = Add(pt, o, -1);
				double s = Clamp(Dot(r, u), 0, d[9]), t = Clamp(Dot(r, v), 0, d[10]);
				point = Add(Add(o, u, s), v, t); normal = n;
				onBoundary = s < eps || t < eps || s > d[9] - eps || t > d[10] - eps;
				break;
			}
			case "Cylinder":
			{
				var o = V(d, 0); var a = Unit(V(d, 3));
				var r = Add(pt, o, -1); double h = Clamp(Dot(r, a), 0, d[7]);
				var radial = Add(r, a, -Dot(r, a));
				if (Dot(radial, radial) == 0) radial = Cross(a, Math.Abs(a[0]) < 0.9 ? new[] { 1.0, 0, 0 } : new[] { 0, 1.0, 0 });
				normal = Unit(radial); point = Add(Add(o, a, h), normal, d[6]);
				onBoundary = h < eps || h > d[7] - eps;
				break;
			}
			case "Sphere":
			{
				var c = V(d, 0); var r = Add(pt, c, -1);
				if (Dot(r, r) == 0) r = new[] { 0, 0, 1.0 };
				normal = Unit(r); point = Add(c, normal, d[3]);
				break;
			}
			default:
				return A3DStatus.A3D_ERROR;
		}
		if (face.Reversed) normal = new[] { -normal[0], -normal[1], -normal[2] };
		return A3DStatus.A3D_SUCCESS;
	}

	/// <summary>Closest point on the boundary (edges) of the face patch; a sphere has none.</summary>
	public static A3DStatus A3DFaceProjectPointOnBoundary(A3DEntity face, double[] pt, out double[] point)
	{
		point = null;
		if (A3DFaceProjectPoint(face, pt, out var onFace, out _, out _) != A3DStatus.A3D_SUCCESS) return A3DStatus.A3D_ERROR;
		var d = face.Data;
		switch (face.Surface)
		{
			case "Plane":
			{
				var o = V(d, 0); var n = Unit(V(d, 3)); var u = Unit(V(d, 6)); var v = Cross(n, u);
				var r = Add(onFace, o, -1); double s = Dot(r, u), t = Dot(r, v);
				double[] dist = { s, d[9] - s, t, d[10] - t };
				int k = Array.IndexOf(dist, dist.Min());
				if (k == 0) s = 0; else if (k == 1) s = d[9]; else if (k == 2) t = 0; else t = d[10];
				point = Add(Add(o, u, s), v, t);
				return A3DStatus.A3D_SUCCESS;
			}
			case "Cylinder":
			{
				var o = V(d, 0); var a = Unit(V(d, 3));
				double h = Dot(Add(onFace, o, -1), a);
				point = Add(onFace, a, (h < d[7] / 2 ? 0 : d[7]) - h);
				return A3DStatus.A3D_SUCCESS;
			}
			default:
				return A3DStatus.A3D_ERROR;
		}
	}

	/// <summary>Triangles of the face patch: vertices (x,y,z triples) and index triples; segments per circle given.</summary>
	public static A3DStatus A3DFaceTessellate(A3DEntity face, int segments, out List<double[]> vertices, out List<int> triangles)
	{
		vertices = new List<double[]>(); triangles = new List<int>();
		if (face?.Surface == null) return A3DStatus.A3D_INVALID_DATA_STRUCT_NULL;
		var d = face.Data;
		segments = Math.Max(segments, 3);
		switch (face.Surface)
		{
			case "Plane":
			{
				var o = V(d, 0); var n = Unit(V(d, 3)); var u = Unit(V(d, 6)); var v = Cross(n, u);
				vertices.Add(o); vertices.Add(Add(o, u, d[9])); vertices.Add(Add(Add(o, u, d[9]), v, d[10])); vertices.Add(Add(o, v, d[10]));
				triangles.AddRange(new[] { 0, 1, 2, 0, 2, 3 });
				break;
			}
			case "Cylinder":
			{
				var o = V(d, 0); var a = Unit(V(d, 3));
				var x = Unit(Cross(a, Math.Abs(a[0]) < 0.9 ? new[] { 1.0, 0, 0 } : new[] { 0, 1.0, 0 })); var y = Cross(a, x);
				for (int i = 0; i < segments; i++)
				{
					double ang = 2 * Math.PI * i / segments;
					var p = Add(Add(o, x, d[6] * Math.Cos(ang)), y, d[6] * Math.Sin(ang));
					vertices.Add(p); vertices.Add(Add(p, a, d[7]));
					int j = (i + 1) % segments;
					triangles.AddRange(new[] { 2 * i, 2 * j, 2 * j + 1, 2 * i, 2 * j + 1, 2 * i + 1 });
				}
				break;
			}
			case "Sphere":
			{
				var c = V(d, 0); int rings = segments / 2;
				for (int i = 0; i <= rings; i++)
					for (int j = 0; j < segments; j++)
					{
						double th = Math.PI * i / rings, ph = 2 * Math.PI * j / segments;
						vertices.Add(Add(c, new[] { Math.Sin(th) * Math.Cos(ph), Math.Sin(th) * Math.Sin(ph), Math.Cos(th) }, d[3]));
					}
				for (int i = 0; i < rings; i++)
					for (int j = 0; j < segments; j++)
					{
						int a0 = i * segments + j, a1 = i * segments + (j + 1) % segments, b0 = a0 + segments, b1 = a1 + segments;
						triangles.AddRange(new[] { a0, b0, b1, a0, b1, a1 });
					}
				break;
			}
			default:
				return A3DStatus.A3D_ERROR;
		}
		if (face.Reversed)
			for (int i = 0; i < triangles.Count; i += 3) { var t = triangles[i + 1]; triangles[i + 1] = triangles[i + 2]; triangles[i + 2] = t; }
		return A3DStatus.A3D_SUCCESS;
	}
}
