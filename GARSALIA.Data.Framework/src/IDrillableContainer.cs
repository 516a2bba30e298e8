namespace GARSALIA.Data.Framework
{
    /// <summary>
    /// Marks a toy whose children are listed along with it when a container is drilled into.
    /// </summary>
    public interface IDrillableContainer
    {
    }
}
