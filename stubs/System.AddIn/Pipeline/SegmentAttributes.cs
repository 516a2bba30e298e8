// Stand-in for the System.AddIn.Pipeline segment attributes (.NET Framework MAF): they mark the pipeline segments for discovery.
namespace System.AddIn.Pipeline
{
    /// <summary>Marks an add-in view (the base class add-ins derive from).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public sealed class AddInBaseAttribute : Attribute
    {
    }

    /// <summary>Marks an add-in side adapter (add-in view to contract).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class AddInAdapterAttribute : Attribute
    {
    }

    /// <summary>Marks a host side adapter (contract to host view).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class HostAdapterAttribute : Attribute
    {
    }

    /// <summary>Marks a contract interface a pipeline is built around.</summary>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public sealed class AddInContractAttribute : Attribute
    {
    }
}
