namespace GARSALIA.Core
{
    /// <summary>Anything that can hand out its position as an NVector.</summary>
    public interface INVector
    {
        NVector GetNVector();
    }

    /// <summary>Anything that has a frame (a placed toy or shape).</summary>
    public interface INTransform
    {
        NTransform Transform { get; }
    }
}
