// Stand-in for System.AddIn.Hosting.AddInSecurityLevel (.NET Framework MAF). The stand-in activates every add-in
// in-process, so the level is recorded on the controller but grants no sandbox.
namespace System.AddIn.Hosting
{
    public enum AddInSecurityLevel
    {
        Internet,
        Intranet,
        FullTrust,
        Host
    }
}
