using System.Windows;

namespace UI.WpfCore.UIElements.Art
{  
    /// <summary>
    /// Interaction logic for Art.xaml
    /// </summary>
    public partial class ArtDictionary : ResourceDictionary
    {
        /// <summary>
        /// Loads the XAML resources that belong to this dictionary.
        /// </summary>
        public ArtDictionary()
        {
            InitializeComponent();
        }
    }
}
