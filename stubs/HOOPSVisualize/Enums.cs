// Stand-in for HOOPS Visualize (HPS): the enumerations and their holder classes, with the members the program names.
namespace HPS
{
	public enum Type { None, GenericKey, SegmentKey, WindowKey, OffScreenWindowKey, IncludeKey, PortfolioKey, StyleKey, ReferenceKey, GeometryKey, ShellKey, LineKey, PolygonKey, TextKey, MarkerKey, CircleKey, CircularArcKey, EllipseKey, EllipticalArcKey, SphereKey, CylinderKey, GridKey, MeshKey, CuttingSectionKey, DistantLightKey, NURBSCurveKey, InfiniteLineKey }

	public static class Coordinate { public enum Space { Object, World, Camera, Normalized, Screen, Window, InnerWindow, Pixel, InnerPixel, Clip, Local, CroppingPlane } }

	public static class AttributeLock
	{
		public enum Type
		{
			Everything, Visibility, VisibilityEdges, VisibilityLights, VisibilityLines, VisibilityPerimeterEdges, VisibilityFaces, VisibilityMarkers, VisibilityText,
			Material, MaterialEdge, MaterialFace, MaterialFaceDiffuseAlpha, MaterialFaceDiffuseColor, MaterialBackFaceDiffuseColor, MaterialLineColor, MaterialTextColor, MaterialMarkerColor,
			Priority, TransparentFacePriority, Camera, ModellingMatrix
		}
	}

	public static class Glyph
	{
		public enum Default { Circle, CircleWithDot, CircleWithPlus, CircleWithTimes, CircleWithCircle, SolidCircle, Dot, Plus, Times, X_Symbol, Cross, Splat, Box, BoxWithDot, BoxWithTimes, SolidBox, Square, SquareWithTimes, Diamond, DiamondWithDot, DiamondWithPlus, SolidDiamond, Triangle, Solid_Triangle, TriangleUp, SolidTriangleUp, Star }
		public enum ColorSource { Default, Explicit, Indexed }
		public enum Fill { None, Continuous }
	}

	public static class Search
	{
		public enum Type { Everything, Include, Segment, Geometry, Shell, Line, Polygon, Text, Marker, CuttingSection, Camera, Attribute }
		public enum Space { SegmentOnly, Subsegments, SubsegmentsAndIncludes, Lower }
		public enum Behavior { Default, Exhaustive }

		/// <summary>
		/// A search for Camera or Attribute falls to the default and matches nothing in this stub,
		/// since only a key's type is checked; in HPS such searches find segments that hold that
		/// attribute.
		/// </summary>
		internal static bool Matches(Type t, HPS.Type k)
		{
			switch (t)
			{
				case Type.Everything: return true;
				case Type.Include: return k == HPS.Type.IncludeKey;
				case Type.Segment: return k == HPS.Type.SegmentKey;
				case Type.Geometry: return k != HPS.Type.SegmentKey && k != HPS.Type.IncludeKey && k != HPS.Type.CuttingSectionKey;
				case Type.Shell: return k == HPS.Type.ShellKey;
				case Type.Line: return k == HPS.Type.LineKey;
				case Type.Polygon: return k == HPS.Type.PolygonKey;
				case Type.Text: return k == HPS.Type.TextKey;
				case Type.Marker: return k == HPS.Type.MarkerKey;
				case Type.CuttingSection: return k == HPS.Type.CuttingSectionKey;
				default: return false;
			}
		}
	}

	public static class Selection
	{
		public enum Algorithm { Visual, Analytic }
		public enum Granularity { General, Detailed }
		public enum Level { Segment, SegmentTree, Entity, Subentity }
		public enum Sorting { Off, Default, Proximity, ZSorting }
	}

	public static class Camera { public enum Projection { Default, Perspective, Orthographic, Stretched, Oblique } }
	public static class Rendering { public enum Mode { Gouraud, GouraudWithLines, Flat, FlatWithLines, Phong, PhongWithLines, HiddenLine, FastHiddenLine, Wireframe } }

	public static class Window
	{
		// The program asks for DirectX11 and the D3D canvas checks for Direct3D, as one driver.
		public enum Driver { Default3D, Auto, DirectX11, Direct3D = DirectX11, OpenGL, OpenGL2 }
		public enum ImageFormat { Default, IDirect3DSurface9 }
		public enum UpdateStatus { Completed, InProgress, Failed, Interrupted, TimedOut }
		public enum UpdateType { Default, Complete, Refresh, Compile, Exhaustive, Force }
	}

	public static class Text
	{
		public enum Alignment { TopLeft, CenterLeft, BottomLeft, TopCenter, Center, BottomCenter, TopRight, CenterRight, BottomRight }
		public enum SizeUnits { ObjectSpace, SubscreenRelative, WindowRelative, WorldSpace, Points, Pixels }
		public enum ReferenceFrame { WorldAligned, PathAligned }
		public enum Preference { Default, Vector, Raster, Exterior }
	}

	public static class Line
	{
		public enum SizeUnits { ScaleFactor, ObjectSpace, SubscreenRelative, WindowRelative, WorldSpace, World, Points, Pixels }
		public enum CoordinateSpace { Object, World, Camera, Normalized, Screen }
	}

	public static class Edge { public enum SizeUnits { ScaleFactor, Points, Pixels, WorldSpace } }
	public static class Marker { public enum SizeUnits { ScaleFactor, ObjectSpace, WorldSpace, Points, Pixels } }
	public static class Image { public enum Format { Raw, RGB, RGBA, ARGB, Png, Jpeg } }

	public static class Cylinder
	{
		public enum Component { Faces, Edges }
		public enum Capping { None, First, Last, Both }
	}

	public static class Shell { public enum Component { Faces, Edges, Vertices } }

	public static class Drawing
	{
		public enum Overlay { None, Default, WithZValues, InPlace }
		public enum Handedness { None, Left, Right }
	}

	public static class LinePattern
	{
		public enum Default { Solid, DashDot, Dashed, Dotted, DashDotVeryLong, LongDash }
		public enum Join { Mitre, Round, Bevel }
		public enum SizeUnits { ScaleFactor, ObjectSpace, WorldSpace, World, Points, Pixels }
	}

	public static class Material
	{
		public enum Type { None, RGBAColor, MaterialKit, MaterialIndex, TextureName, ModulatedTexture }
		public static class Texture
		{
			public enum Decimation { None, Anisotropic, Mipmap }
			public enum Interpolation { None, Bilinear }
			public enum Parameterization { Cylinder, PhysicalReflection, Object, NaturalUV, ReflectionVector, SurfaceNormal, Sphere, UV, World }
			public enum Tiling { Clamp, Repeat, Reflect, Trim }
		}
	}

	public static class Performance
	{
		public enum DisplayLists { NoDisplayLists, Geometry, Segment }
		public enum StaticModel { None, Attribute, AttributeSpatial }
	}

	public static class PostProcessEffects
	{
		public static class AmbientOcclusion { public enum Quality { Fastest, Nicest } }
		public static class Bloom { public enum Shape { Star, Radial } }
	}

	public static class Style { public enum Type { Segment, Named } }

	public static class Subwindow
	{
		public enum Background { SolidColor, Image, Cubemap, Blend, Transparent, Interactive }
		public enum RenderingAlgorithm { ZBuffer, HiddenLine, FastHiddenLine, Priority }
		public enum Type { Standard, Lightweight }
	}

	public static class Transparency
	{
		public enum Algorithm { NoSorting, Painters, ZSortNicest, ZSortFastest, DepthPeeling }
		public enum Method { Off, Screendoor, Blended }
	}

	public static class CuttingSection { public enum CuttingLevel { Global, Local } }
}
