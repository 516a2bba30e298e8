/*
 * The code-behind adds nothing beyond loading the control's XAML through InitializeComponent.
 */
using System.Windows;
using Telerik.Windows.Controls;
using UI.BusinessLogic.Bindables.Instruments;

namespace UI.WpfCore.Controls
{
    public partial class PowerSourceUserControl
    {
        public PowerSourceUserControl()
        {
            InitializeComponent();
        }
    }
}
