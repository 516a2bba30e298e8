// Stand-in for System.Windows.FrameworkElement (WPF) at run time under Mono: a type to bind signatures to. No WPF
// element is ever made under Mono.
namespace System.Windows
{
    public class FrameworkElement
    {
    }
}
