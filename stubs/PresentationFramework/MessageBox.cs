// Stand-in for System.Windows.MessageBox (WPF) at run time under Mono: no window can be shown, so the message goes to
// the error output and the box counts as acknowledged (OK). Lets code that may show a box on a worker thread (the
// script editor's trace callback) load.
namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.Error.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
