// Stand-in for System.Windows.Controls.Control (WPF) at run time under Mono: a type to bind signatures to (the script
// editor's text area in its completion data). No WPF control is ever made under Mono.
namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }
}
