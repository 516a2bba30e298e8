// Stand-in for System.AddIn.Pipeline.ContractHandle (.NET Framework MAF): holds a lifetime token on a contract.
using System.AddIn.Contract;

namespace System.AddIn.Pipeline
{
    public class ContractHandle
    {
        private readonly IContract _contract;
        private readonly int _token;

        public ContractHandle(IContract contract)
        {
            _contract = contract ?? throw new ArgumentNullException(nameof(contract));
            _token = contract.AcquireLifetimeToken();
        }
    }
}
