/*
 * Lists the four window states a command can ask for: maximize, minimize, normalize or close.
 */
namespace UI.WpfCore.Commands
{
    public enum DesiredWindowState
    {
        Max,
        Min,
        Normalize,
        Close
    }
}
