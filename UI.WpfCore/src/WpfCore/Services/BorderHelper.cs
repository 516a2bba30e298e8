/*
 * Reports the laid-out width and height of a WPF Border passed as object, or a default Size for
 * anything else; both values stay zero until layout has run.
 */
using System.Windows.Controls;
using UI.Interfaces.UI;

namespace UI.WpfCore.Services
{
    [System.Composition.Export(typeof(IBorderHelper))]
    public class BorderHelper : IBorderHelper
    {
        public Size GetActualSize(object border)
        {
            if (!(border is Border convertedBorder))
                return default(Size);
            
            return new Size(convertedBorder.ActualWidth, convertedBorder.ActualHeight);
        }
    }
}
