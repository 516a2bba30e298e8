namespace GARSALIA.GDT
{
    /// <summary>
    /// Straightness zone shape: cylindrical or surface; Cylindrical is the default.
    /// </summary>
    public enum GDTStraightnessZoneType
    {        
        Cylindrical, 
        Surface
    }
}
