namespace UI.Interfaces.Data
{
    /// <summary>Anything that can be held in the selection: a tree node or a component (points, faces ...) of a toy.</summary>
    public interface ISelectedItem
    {
    }
}
