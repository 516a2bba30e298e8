namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Marks a feature behavior that can take a single plane as its first input, onto which its
    /// points are projected (a planar feature such as a circle, slot or line).
    /// </summary>
    public interface ISingleInputPlanable
    {
    }
}
