/*
 * Debugger hook exposing a single call that asks for confirmation.
 */
namespace LanreFen.FennoVan.Core.Debugging
{
    public interface ICodeFlowDebugger
    {
        void AskForConfirmation();
    }
}
