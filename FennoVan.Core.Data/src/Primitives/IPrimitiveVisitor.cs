/*
 * Visitor over the primitive types, where each Primitive subclass's Accept calls the overload that
 * matches its own static type, so callers get a typed result without type tests.
 */
namespace FennoVan.Core.Data.Primitives
{
  /// <summary>
  /// TResult is covariant (out), so an IPrimitiveVisitor&lt;string&gt; can be used where an
  /// IPrimitiveVisitor&lt;object&gt; is expected.
  /// </summary>
  public interface IPrimitiveVisitor<out TResult>
  {
    /// <summary>
    /// Adding a primitive type means adding an overload here and implementing it in every visitor
    /// class.
    /// </summary>
    TResult Visit      (Box              box);
    TResult Visit      (Boxes            boxes);
    TResult Visit      (CadPrimitive cadPrimitive);
    TResult Visit      (Circle           circle);
    TResult Visit      (Cone             cone);
    TResult Visit      (Mesh             mesh);
    TResult Visit      (Cylinder         cylinder);
    TResult Visit      (Ellipse          ellipse);
    TResult Visit      (FaceReflector    faceReflector);
    TResult Visit      (FlangeCircle     flangeCircle);
    TResult Visit      (FlangeSlot       flangeSlot);
    TResult Visit      (Frame            frame);
    TResult Visit      (SnappingFrame    frame);
    TResult Visit      (AttachFrame      frame);
    TResult Visit      (HemPoint         hemPoint);
    TResult Visit      (Hexagon          hexagon);
    TResult Visit      (Line             line);
    TResult Visit      (MotionFrame      frame);
    TResult Visit      (Plane            plane);
    TResult Visit      (PolyLine         polyLine);
    TResult Visit      (PolySurface      polySurface);
    TResult Visit      (Slot             slot);
    TResult Visit      (Sphere           sphere);
    TResult Visit      (Vertex           vertex);
    TResult Visit      (Cloud            cloud);
    TResult Visit      (PointGroup       pointGroup);
    TResult Visit      (BoundaryPoints   boundaryPoints);
    TResult Visit      (EdgePoint        edgePoint);
  }
}
