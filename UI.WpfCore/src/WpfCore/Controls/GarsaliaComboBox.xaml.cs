/*
 * A ComboBox that passes itself to ComboBoxExtensionMethods.SetWidthFromItems as soon as it is
 * constructed.
 */
using System.Windows.Controls;
using UI.WpfCore.Behaviors;

namespace UI.WpfCore.Controls
{
    public class GarsaliaComboBox : ComboBox
    {
        // Ctor
        public GarsaliaComboBox()
        {
            ComboBoxExtensionMethods.SetWidthFromItems(this);
        }
    }
}
