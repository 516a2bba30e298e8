/*
 * Describes a breakpoint marker on a script line: its state, label, execution mode and click
 * command.
 */
using System.Windows.Input;

namespace UI.Scripting.Interfaces
{
    public interface IBreakpointMarker
    {
        bool IsSet { get; set; }
        bool IsSelectable { get; set; }
        int LineNumber { get; set; }
        string Text { get; set; }
        bool InExecutionMode { get; set; }
        ICommand OnClick { get; }
    }
}
