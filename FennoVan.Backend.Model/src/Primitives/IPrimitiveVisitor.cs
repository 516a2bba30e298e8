/*
 * Declares a generic visitor with one Visit overload per primitive type, from boxes and meshes to
 * point clouds and edge points, each returning TResult so one implementation maps any primitive to
 * a single kind of value.
 */
using FennoVan.Backend.Model.Collections;

namespace FennoVan.Backend.Model.Primitives
{
    /// <summary>
    /// TResult is covariant, so a visitor returning a reference type can stand in where a visitor
    /// of one of its base types, such as object, is expected.
    /// </summary>
    public interface IPrimitiveVisitor<out TResult>
    {       
        TResult Visit(Box box);
        TResult Visit(Boxes boxes);
        TResult Visit(CadPrimitive cadPrimitive);
        TResult Visit(Circle circle);
        TResult Visit(Cone cone);
        TResult Visit(Mesh hull);
        TResult Visit(Cylinder cylinder);
        TResult Visit(Ellipse ellipse);
        TResult Visit(FaceReflector faceReflector);
        TResult Visit(FlangeCircle flangeCircle);
        TResult Visit(FlangeSlot flangeSlot);
        TResult Visit(Frame frame);
        TResult Visit(HemPoint hemPoint);
        TResult Visit(Hexagon hexagon);
        TResult Visit(Line line);
        TResult Visit(MotionFrame frame);
        TResult Visit(Plane plane);
        TResult Visit(PolyLine polyLine);
        TResult Visit(PolySurface polySurface);
        TResult Visit(Slot slot);
        TResult Visit(Sphere sphere);
        TResult Visit(Vertex vertex);
        TResult Visit(Cloud cloud);
        TResult Visit(PointGroup pointGroup);
        TResult Visit(BoundaryPoints boundaryPoints);
        TResult Visit(EdgePoint edgePoint);
    }
}
