// Stand-in for System.AddIn.Contract.INativeHandleContract (.NET Framework MAF): a contract that hands a window handle across.
namespace System.AddIn.Contract
{
    public interface INativeHandleContract : IContract
    {
        IntPtr GetHandle();
    }
}
