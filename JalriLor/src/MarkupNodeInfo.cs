/// <summary>
/// Holds a raw native node pointer together with its entity type and name.
/// </summary>
class MarkupNodeInfo
{
    public unsafe void* Node;
    public A3DEEntityType NodeType;
    public string Name;
}
