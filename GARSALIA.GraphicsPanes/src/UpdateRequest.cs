/*
 * Action request with an empty body that is flagged as requiring a scene update.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class UpdateRequest : ActionRequest
    {
        public UpdateRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override void ProcessRequest()
        {
            // do nothing
        }
    }
}
