/*
 * Puts text on the system clipboard in the Unicode text format through the WPF Clipboard class.
 */
using System.Windows;
using UI.Interfaces.UI;

namespace UI.WpfCore.Services
{
    [System.Composition.Export(typeof(IClipboardService))]
    public class ClipboardService : IClipboardService
    {
        public void SetTextAsUnicode(string text)
        {
            Clipboard.SetText(text, TextDataFormat.UnicodeText);
        }
    }
}
