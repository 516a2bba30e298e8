// Stand-in for System.AddIn.Hosting.AddInToken (.NET Framework MAF): one discovered add-in and its pipeline.
// Activate builds the chain in-process: add-in -> add-in side adapter (contract) -> host side adapter (host view).
using System.AddIn.Contract;
using System.Reflection;

namespace System.AddIn.Hosting
{
    public sealed class AddInToken
    {
        private readonly Type _addIn;
        private readonly Type _addInAdapter;
        private readonly Type _addInView;
        private readonly Type _contract;
        private readonly Type _hostAdapter;

        internal AddInToken(Type addIn, Type addInAdapter, Type addInView, Type contract, Type hostAdapter)
        {
            _addIn = addIn;
            _addInAdapter = addInAdapter;
            _addInView = addInView;
            _contract = contract;
            _hostAdapter = hostAdapter;
            var attr = addIn.GetCustomAttribute<AddInAttribute>();
            Name = attr.Name;
            Version = attr.Version;
        }

        public string Name { get; }
        public string Version { get; }
        public string AddInFullName => _addIn.FullName;

        /// <summary>
        /// The trust level is ignored here, and the add-in is built in the host's own domain; the
        /// real AddInToken activates it in a new application domain with that trust level.
        /// </summary>
        public T Activate<T>(AddInSecurityLevel trustLevel)
        {
            object addIn = Activator.CreateInstance(_addIn);
            var contract = (IContract)_addInAdapter.GetConstructor(new[] { _addInView }).Invoke(new[] { addIn });
            object hostView = _hostAdapter.GetConstructor(new[] { _contract }).Invoke(new object[] { contract });
            AddInController.Register(hostView, new AddInController());
            return (T)hostView;
        }
    }
}
