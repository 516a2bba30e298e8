// Stand-in for System.AddIn.Hosting.AddInController (.NET Framework MAF): bookkeeping of the add-ins activated
// in-process. Shutdown cuts the host view off (it is no longer controlled); nothing is unloaded.
using System.Runtime.CompilerServices;

namespace System.AddIn.Hosting
{
    public sealed class AddInController
    {
        private static readonly ConditionalWeakTable<object, AddInController> Controllers = new ConditionalWeakTable<object, AddInController>();

        private object _hostView;

        public AddInEnvironment AddInEnvironment { get; } = new AddInEnvironment();

        internal static void Register(object hostView, AddInController controller)
        {
            controller._hostView = hostView;
            Controllers.Add(hostView, controller);
        }

        public static AddInController GetAddInController(object addInView)
        {
            if (addInView != null && Controllers.TryGetValue(addInView, out var controller))
                return controller;
            throw new ArgumentException("The object is not an add-in activated through the pipeline.", nameof(addInView));
        }

        public void Shutdown()
        {
            if (_hostView == null)
                throw new InvalidOperationException("The add-in was already shut down.");
            Controllers.Remove(_hostView);
            _hostView = null;
        }
    }
}
