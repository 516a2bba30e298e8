namespace GARSALIA.GDT
{
    /// <summary>
    /// Zone shape choices for orientation: planar, cylindrical or ControlFrame.
    /// </summary>
    public enum GDTOrientationZoneType
    {        
        Planar,
        Cylindrical,
        ControlFrame
    }
}
