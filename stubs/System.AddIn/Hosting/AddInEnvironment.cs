// Stand-in for System.AddIn.Hosting.AddInEnvironment / AddInProcess (.NET Framework MAF): every add-in of the
// stand-in runs in the host's own process.
namespace System.AddIn.Hosting
{
    public sealed class AddInEnvironment
    {
        public AddInProcess Process { get; } = new AddInProcess();
    }

    public sealed class AddInProcess
    {
        public int ProcessId => System.Diagnostics.Process.GetCurrentProcess().Id;
    }
}
