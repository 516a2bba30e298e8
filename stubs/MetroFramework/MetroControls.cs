// Stand-in for MetroFramework's MetroForm and MetroRadioButton (WinForms UI library, not available): plain WinForms
// controls that keep the style settings.
using System.Windows.Forms;
using MetroFramework.Components;

namespace MetroFramework.Forms
{
    public enum MetroFormBorderStyle { None, FixedSingle }

    public enum MetroFormShadowType { None, Flat, DropShadow, SystemShadow, AeroShadow }

    public enum MetroFormTextAlign { Left, Center, Right }

    /// <summary>
    /// These style and layout properties are only stored here; MetroFramework's real form paints
    /// its own header, border and shadow from them.
    /// </summary>
    public class MetroForm : Form
    {
        private MetroStyleManager _styleManager;

        public MetroStyleManager StyleManager
        {
            get => _styleManager;
            set { _styleManager = value; Invalidate(); }
        }

        public MetroThemeStyle Theme => _styleManager?.Theme ?? MetroThemeStyle.Light;
        public MetroColorStyle Style => _styleManager?.Style ?? MetroColorStyle.Blue;
        public MetroFormBorderStyle BorderStyle { get; set; } = MetroFormBorderStyle.None;
        public MetroFormShadowType ShadowType { get; set; } = MetroFormShadowType.Flat;
        public MetroFormTextAlign TextAlign { get; set; } = MetroFormTextAlign.Left;
        public bool DisplayHeader { get; set; } = true;
        public bool Resizable { get; set; } = true;
    }
}

namespace MetroFramework.Controls
{
    public class MetroRadioButton : RadioButton
    {
        public MetroColorStyle Style { get; set; }
        public bool UseCustomBackColor { get; set; }
    }
}
