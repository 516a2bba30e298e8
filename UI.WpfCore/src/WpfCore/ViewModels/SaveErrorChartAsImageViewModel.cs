/*
 * Backs a dialog that renders the error set chart for the fit details given at construction and
 * saves it as a PNG, JPG or GIF file at a chosen width and height. The width and height editors
 * write into _width and _height, which both start at 500. Save reads them when it lays out a new
 * ErrorSetChartView that is never shown, then calls SaveAsImage on it. Save closes the dialog
 * through ForceClose only after the file dialog is confirmed and the image is written; Cancel
 * closes it directly.
 */
using Prism.Commands;
using System.Composition;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Reporting.Views;

namespace UI.WpfCore.ViewModels
{
    [Export()]
    public class SaveErrorChartAsImageViewModel : ViewBoss
    {
        #region Members variable
        /// <summary>
        /// Supplied at construction and handed to each chart view model that Save builds, as its
        /// FacadeHolder.
        /// </summary>
        private readonly IFitDetailsBindable _fitDetails;

        private IntValue _widthValue;
        private IntValue _heightValue;
        #endregion

        #region Overrides
        public override string Title
        {
            get
            {
                return Strings.Save_Image;
            }
        }
        #endregion

        #region Properties
        private int _width = 500;
        private int _height = 500;

        public SaveErrorChartAsImageViewModel(IFitDetailsBindable fitDetails)
            : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true, null)
        {
            _fitDetails = fitDetails;
        }
        #endregion

        #region Binding properties
        public IntValue WidthValue
        {
            get
            {
                // Built once and then cached: DataSource reads _width, and OnUserChanged copies
                // the edited BuildingValue back into it, so Save sees the latest entry.
                return _widthValue = _widthValue ?? new IntValue(() => Facade, () => Strings.Width)
                {
                    DataSource = () => _width,
                    OnUserChanged = () => { _width = _widthValue.BuildingValue; return null; },
                };
            }
        }
        public IntValue HeightValue
        {
            get
            {
                // Same pattern as WidthValue, backed by _height.
                return _heightValue = _heightValue ?? new IntValue(() => Facade, () => Strings.Height)
                {
                    DataSource = () => _height,
                    OnUserChanged = () => { _height = _heightValue.BuildingValue; return null; },
                };
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Command to save the Error Set chart as an image
        /// </summary>
        public ICommand Save
        {
            get
            {
                // A new command object is created each time this property is read.
                return new DelegateCommand(() =>
                {
                    SaveFileDialog sfd = new SaveFileDialog()
                    {
                        DefaultExt = "png", Filter = "PNG (*.png) | *.png|JPG (*.jpg) |*.jpg|GIF (*.gif) |*.gif",
                        OverwritePrompt = true, AddExtension = true, CheckPathExists = true,
                    };

                    // Cancelling the file dialog returns without closing this window.
                    if (sfd.ShowDialog() != true)
                        return;

                    string fileType;
                    // FilterIndex is 1-based and follows the order in Filter, so 2 means JPG and 3
                    // means GIF; 1 or any other value falls back to PNG.
                    switch (sfd.FilterIndex)
                    {
                        case 2:
                            fileType = "JPG";
                            break;
                        case 3:
                            fileType = "GIF";
                            break;
                        default:
                            fileType = "PNG";
                            break;
                    }

                    // The chart is never placed in a window, so it must be measured, arranged and
                    // updated by hand at the target size; without these steps it would have no
                    // layout size to render at.
                    var errorSetChart = new ErrorSetChartView();
                    
                    ErrorSetChartViewModel errorSetChartVM = new ErrorSetChartViewModel();
                    errorSetChartVM.FacadeHolder = _fitDetails;

                    errorSetChart.DataContext = errorSetChartVM;

                    errorSetChart.ConfigureViewForReporting();
                    
                    Size size = new Size(_width, _height);
                    errorSetChart.Measure(size);
                    errorSetChart.Arrange(new Rect(size));
                    errorSetChart.UpdateLayout();

                    errorSetChart.SaveAsImage(sfd.FileName, fileType, _width, _height);
                    ForceClose();
                });
            }
        }

        /// <summary>
        /// Command to cancel exporting Error Set chart
        /// </summary>
        public ICommand Cancel
        {
            get
            {
                return new DelegateCommand(ForceClose);
            }
        }
        #endregion
    }
}
