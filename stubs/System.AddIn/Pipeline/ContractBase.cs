// Stand-in for System.AddIn.Pipeline.ContractBase (.NET Framework MAF): counts the lifetime tokens taken on a
// contract; in-process nothing is unloaded when they are gone.
using System.AddIn.Contract;
using System.Threading;

namespace System.AddIn.Pipeline
{
    public abstract class ContractBase : MarshalByRefObject, IContract
    {
        private int _lastToken;

        public int AcquireLifetimeToken()
        {
            return Interlocked.Increment(ref _lastToken);
        }
    }
}
