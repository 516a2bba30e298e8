using System.Windows;
using System.Windows.Controls;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Interaction logic for InputBucketsWrapperControl
    /// 
    /// It is a wrapping control that shouldn't have a DataContext for the placement of the control, 
    /// however the internal GarsaliaGridView does use the DataContext and the SelectedItem Property
    /// </summary>
    public partial class InputBucketsWrapperControl
    {
        /// <summary>
        /// The Show XYZ Dependency Property
        /// </summary>
        public static readonly DependencyProperty ShowXYZProperty =
            DependencyProperty.Register(nameof(ShowXYZ), typeof(bool), typeof(InputBucketsWrapperControl), new PropertyMetadata(false));

        /// <summary>
        /// Hide Label - currently only used by the scalar layer 
        /// </summary>
        public static readonly DependencyProperty HideLabelProperty =
            DependencyProperty.Register(nameof(HideLabel), typeof(bool), typeof(InputBucketsWrapperControl), new PropertyMetadata(false));
        
        /// <summary>
        /// Autogenerate the IComputable Columns for the RefernceWeight
        /// </summary>
        public static readonly DependencyProperty IComputableInputsProperty =
            DependencyProperty.Register(nameof(IComputableInputs), typeof(bool), typeof(InputBucketsWrapperControl), new PropertyMetadata(false));


        #region ButtonControlsTemplate

        /// <summary>
        /// ButtonControlsTemplateProperty
        /// </summary>
        public static readonly DependencyProperty ButtonControlsTemplateProperty = DependencyProperty.Register(nameof(ButtonControlsTemplate),
            typeof(DataTemplate), typeof(InputBucketsWrapperControl),
            new PropertyMetadata(null));


        #endregion

        /// <summary>
        /// Default Constructor
        /// </summary>
        public InputBucketsWrapperControl()
        {
            // The control sets no DataContext of its own; the tree list and button template use
            // the one it inherits.
            this.InitializeComponent();
        }

        /// <summary>
        /// Show XYZ Property
        /// </summary>
        public bool ShowXYZ
        {
            get => (bool)this.GetValue(ShowXYZProperty);
            set => this.SetValue(ShowXYZProperty, value);
        }

        /// <summary>
        /// When true, the label is hidden.
        /// </summary>
        public bool HideLabel
        {
            get => (bool)this.GetValue(HideLabelProperty);
            set => this.SetValue(HideLabelProperty, value);
        }

        /// <summary>
        /// When true, the IComputable input columns are generated.
        /// </summary>
        public bool IComputableInputs
        {
            get => (bool)this.GetValue(IComputableInputsProperty);
            set => this.SetValue(IComputableInputsProperty, value);
        }

        /// <summary>
        /// gets sets the Button Controls Template
        /// </summary>
        public DataTemplate ButtonControlsTemplate
        {
            // Template for the button row docked under the tree list; its content is the inherited
            // DataContext, and null shows nothing.
            get => (DataTemplate) GetValue(ButtonControlsTemplateProperty);
            set => SetValue(ButtonControlsTemplateProperty, value);
        }
    }
}
