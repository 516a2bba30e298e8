/*
 * Action request that has the graphics provider write a diagnostic dump to FilePath when its turn
 * in the queue comes, without requiring a scene update.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class DumpDiagnosticFileRequest : ActionRequest
    {
        public string FilePath { get; set; }

        public DumpDiagnosticFileRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override string ToString()
        {
            return base.ToString() + $", FilePath={FilePath}";
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.DumpDiagnosticFile(FilePath);
        }
    }
}
