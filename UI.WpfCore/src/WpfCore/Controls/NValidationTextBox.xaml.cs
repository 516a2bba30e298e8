// ReSharper disable once CheckNamespace

namespace UI.WpfCore.Controls
{
    /// <summary>
    ///     This is useful for controls that offer validation that dont need
    ///     HasFocus bindings or WaterMarkContent bindings
    /// </summary>
    public partial class NValidationTextBox : TextBoxWithValidation
    {
        /// <summary>
        /// Keeps the validation behaviour of TextBoxWithValidation without the focus and watermark
        /// members NTextBox adds.
        /// </summary>
        public NValidationTextBox()
        {
            InitializeComponent();
        }
    }
}
