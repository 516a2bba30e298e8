/*
 * Abstract base for pane requests that perform an action rather than return a Result.
 */
namespace GARSALIA.GraphicsPanes
{
    internal abstract class ActionRequest : RequestBase
    {
        public ActionRequest(GraphicsPane p) : base(p)
        {
        }
    }
}
