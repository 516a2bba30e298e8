namespace GARSALIA.Core
{
    /// <summary>Anything that can hand out its position as an NVector.</summary>
    public interface INVector
    {
        NVector GetNVector();
    }
}
