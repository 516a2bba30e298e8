/*
 * Request that has the graphics provider save its graphical CAD entities as scene objects, in
 * queue order and without a scene update.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class SaveGraphicalCADEntitiesAsSceneObjectsRequest : FuncRequest
    {
        public SaveGraphicalCADEntitiesAsSceneObjectsRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.SaveGraphicalCADEntitiesAsSceneObjects();
        }
    }
}
