// Stand-in for System.AddIn.Contract.IContract (.NET Framework MAF); only the member the pipeline code calls.
namespace System.AddIn.Contract
{
    /// <summary>Base of every contract that crosses the add-in boundary.</summary>
    public interface IContract
    {
        /// <summary>Takes a token that keeps the contract alive while it is held.</summary>
        int AcquireLifetimeToken();
    }
}
