namespace GARSALIA.GDT
{
    /// <summary>
    /// Position zone shapes; Cylindrical, the first, is the default value.
    /// </summary>
    public enum GDTTruePositionZoneType
    {        
        Cylindrical,        
        Spherical,
        Planar
    }   
}
