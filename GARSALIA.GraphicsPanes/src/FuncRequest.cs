/*
 * Abstract base for function-style pane requests; most of the shown subclasses expose a Result.
 */
namespace GARSALIA.GraphicsPanes
{
    internal abstract class FuncRequest : RequestBase
    {
        public FuncRequest(GraphicsPane p) : base(p)
        {
        }
    }
}
