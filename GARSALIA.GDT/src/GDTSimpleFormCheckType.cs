namespace GARSALIA.GDT
{
    /// <summary>
    /// Form check kinds, with Invalid as the default value zero.
    /// </summary>
    public enum GDTSimpleFormCheckType
    {
        Invalid,
        Flatness,
        Circularity,
        Cylindricity,
        Straightness
    }
}
