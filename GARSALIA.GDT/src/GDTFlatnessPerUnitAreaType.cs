namespace GARSALIA.GDT
{
    /// <summary>
    /// Selects no, rectangular or circular unit area for flatness per unit area.
    /// </summary>
    public enum GDTFlatnessPerUnitAreaType
    {
        None,
        Rectangular,
        Circular
    }    
}
