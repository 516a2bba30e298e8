/*
 * Lists the predefined cursor kinds; Default is value zero, so an unset CursorTypes field reads as
 * Default.
 */
namespace LanreFen.FennoVan.Core
{
    /// <summary>
    /// Predefined cursor types
    /// </summary>
    public enum CursorTypes
    {
        Default, 
        Wait, 
        Select, 
        Vertex, 
        Cylinder, 
        Cone, 
        Sphere, 
        Plane, 
        Line, 
        Circle, 
        Ellipse, 
        Slot, 
        Polysuface, 
        Polyline, 
        Hexagon,
    };
}
