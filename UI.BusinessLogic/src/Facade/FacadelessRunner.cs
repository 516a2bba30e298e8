/*
 * Runs new-file and open-file commands through one shared queued runner created in the static
 * constructor. Each helper awaits its command, and RunOpenFile returns the result read from the
 * command after it finishes.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  public class FacadelessRunner : QueuedCommandRunner
  {
    public FacadelessRunner() : base(true){}

    static FacadelessRunner()
    {
      Runner = new FacadelessRunner();
    }

    public static FacadelessRunner Runner { get; }

    public static async Task RunNewFile(bool justDisposeCurrent = false)
    {
      await Runner.Run(new NewFileCommand(justDisposeCurrent));
    }

    public static async Task<LoadFileResult>  RunOpenFile(string path, bool rebuild)
    {
      var cmd = new OpenFileCommand(path, rebuild);
      await Runner.Run(cmd);
      return cmd.Result;
    }
  }
}
