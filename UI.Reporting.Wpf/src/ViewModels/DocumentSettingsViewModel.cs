/*
 * Backs a document settings dialog that edits page size, orientation, figure size and, for a new
 * drawing, a layout template, then applies them on save. The constructors seed the selected
 * orientation and page name either from an existing drawing view model or from the shared
 * PageLayoutSettings profile. CommonInit, run directly or through InitializeForNewDrawingSettings,
 * decides which selectors show and loads sizes in inches through UpdatePageSizeForDrawingToy. The
 * editable values are lazily built SelectableValue and LengthValue objects that read and write
 * private fields, and their change handlers keep width, height and orientation consistent.
 * SaveChanges writes the fields back to the profile in units of 96 per inch, then either creates a
 * drawing, optionally from a template, or resizes the existing one.
 */
using GARSALIA.Data.Metrology;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Injection;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.ViewModels
{
    [Export, Export(typeof(IDocumentSettingsViewModel))]
    public class DocumentSettingsViewModel : ViewBoss, IDocumentSettingsViewModel
    {
        /// <summary>
        /// Page sizes from the profile are divided by this to get inches, so a size of 850 by 1100
        /// becomes 8.5 by 11.
        /// </summary>
        private const double PaperSizeValueToInchRatio = 100.0;
        /// <summary>
        /// The profile and drawings hold lengths at 96 units per inch, while the editors here work
        /// in inches: 8.5 inches is stored as 816 and read back as 8.5.
        /// </summary>
        private const double InchesToUnitsRatio = 96.0;

        private NewDrawingSettings _newDrawingSettings;
        /// <summary>
        /// These three items are fixed instances, and the template handlers compare the picked item
        /// against them by reference. The None and From Disk items never get a FileName, so saving
        /// with None stores a null template name.
        /// </summary>
        private readonly TemplateSelectionItem _noTemplateSelectionItem = new TemplateSelectionItem { ItemName = Strings.None };
        private readonly TemplateSelectionItem _fromDiskTemplateSelectionItem = new TemplateSelectionItem { ItemName = Strings.From_Disk___ };
        /// <summary>
        /// A single instance reused for every template file chosen, either the one remembered in
        /// the profile or one picked from disk; its FileName and ItemName are overwritten each
        /// time.
        /// </summary>
        private readonly TemplateSelectionItem _customTemplateSelectionItem = new TemplateSelectionItem();
        private List<TemplateSelectionItem> _templateSelectionItems;
        
        private TemplateSelectionItem _selectedTemplateItem;
        private SelectableValue<TemplateSelectionItem> _templateSelectionValue;

        public DocumentSettingsViewModel(
            DrawingToyViewModel drawingToyVm,
            IGarsaliaWindow parent) : base(
                new WindowParameters(parent: parent)
        )
        {
            // DrawingToyVm is get-only and set only here, so it stays null in the other two
            // constructors, and SaveChanges uses that to tell editing an existing drawing from
            // creating a new one.
            DrawingToyVm = drawingToyVm;
            _selectedPageOrientation = DrawingToyVm.PageOrientation;
            _selectedPageSize = DrawingToyVm.PageName;
            CommonInit();
        }

        public DocumentSettingsViewModel(
            NewDrawingSettings drawingSettings, IGarsaliaWindow parent) : base(
            new WindowParameters(parent: parent))
        {
            // The four sizes read here are in profile units, but CommonInit ends in
            // UpdatePageSizeForDrawingToy, which recomputes all four in inches before any editor
            // reads them.
            _selectedPageOrientation = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageOrientation;
            _selectedPageSize = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageName;
            _width = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageWidth;
            _height = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageHeight;
            _figureWidth = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureWidth;
            _figureHeight = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureHeight;
            _newDrawingSettings = drawingSettings;

            CommonInit();
        }

        /// <summary>
        /// This constructor does not call CommonInit, so selector visibility and sizes in inches
        /// are set up only once InitializeForNewDrawingSettings runs.
        /// </summary>
        public DocumentSettingsViewModel() : base(new WindowParameters())
        {
            _selectedPageOrientation = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageOrientation;
            _selectedPageSize = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageName;
            _width = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageWidth;
            _height = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageHeight;
            _figureWidth = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureWidth;
            _figureHeight = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureHeight;
        }

        public void InitializeForNewDrawingSettings(NewDrawingSettings settings)
        {
            _newDrawingSettings = settings;
            CommonInit();
        }

        private void CommonInit()
        {
            // Template and figure selectors are offered only when creating a Drawing or a Figure;
            // any other case, including editing an existing drawing, hides them and takes IsFigure
            // from the existing drawing, false when there is none.
            if (_newDrawingSettings == null || (_newDrawingSettings.DrawingType != DrawingType.Drawing && _newDrawingSettings.DrawingType != DrawingType.Figure))
            {
                ShowTemplateSelection = false;
                ShowFigureSelector = false;
                IsFigure = DrawingToyVm?.DrawingType == DrawingType.Figure;
                PageSizeEnabled = true;
            }
            else
            {
                ShowTemplateSelection = true;
                ShowFigureSelector = true;
                IsFigure = _newDrawingSettings.DrawingType == DrawingType.Figure;

                // A template name remembered in the profile is preselected as the custom item, and
                // the page size editors are disabled because the template then supplies the page
                // size.
                if (!string.IsNullOrEmpty(OverwriteSettingsProfile<PageLayoutSettings>.Instance.TemplateName))
                {
                    _customTemplateSelectionItem.FileName = OverwriteSettingsProfile<PageLayoutSettings>.Instance.TemplateName;
                    _customTemplateSelectionItem.ItemName = Path.GetFileName(OverwriteSettingsProfile<PageLayoutSettings>.Instance.TemplateName);
                    TemplateSelectionItems.Add(_customTemplateSelectionItem);

                    _selectedTemplateItem = _customTemplateSelectionItem;

                    PageSizeEnabled = false;
                }
                else
                {
                    _selectedTemplateItem = _noTemplateSelectionItem;
                }
            }

            RaisePropertyChanged(nameof(ShowTemplateSelection));
            RaisePropertyChanged(nameof(ShowFigureSelector));

            // Passing the possibly null DrawingToyVm lets the same routine load sizes either from
            // the existing drawing or from the profile.
            UpdatePageSizeForDrawingToy(DrawingToyVm);
        }

        public DrawingToyViewModel DrawingToyVm { get; }

        /// <summary>
        /// Built on first use with None and From Disk; CommonInit and the From Disk handler append
        /// the custom item after them.
        /// </summary>
        public List<TemplateSelectionItem> TemplateSelectionItems => _templateSelectionItems
            ?? (_templateSelectionItems = new List<TemplateSelectionItem> 
            { 
                _noTemplateSelectionItem, 
                _fromDiskTemplateSelectionItem
            });

        /// <summary>
        /// The selector shows TemplateSelectionItems and reads its current value from
        /// _selectedTemplateItem. The handler below compares the user's pick, BuildingValue, to the
        /// three fixed items and updates _selectedTemplateItem and PageSizeEnabled to match.
        /// </summary>
        public SelectableValue<TemplateSelectionItem> TemplateSelectionValue => _templateSelectionValue ?? (_templateSelectionValue = new SelectableValue<TemplateSelectionItem>(true, () => TemplateSelectionItems, () => _selectedTemplateItem, () => Strings.Template)
        {
            OnUserChanged = () =>
            {
                // From Disk is not a real choice: it opens a file dialog, and only a confirmed
                // file replaces the selection with the custom item. A cancelled dialog leaves
                // _selectedTemplateItem as it was.
                if (TemplateSelectionValue.BuildingValue == _fromDiskTemplateSelectionItem)
                {
                    var filter = Strings.Drawings + " (*.ind)|*.ind|" + Strings.Page_Template + " (*.inp)|*.inp|" + Strings.All_Files + " (*.*)|*.*";

                    var openFileService = IoC.Current.Container.GetInstance<IOpenFileService>();
                    openFileService.Filter = filter;
                    openFileService.DefaultExt = "*.ind";
                    openFileService.InitialDirectory = LayoutTemplateSerializer.SaveFolder;
                    openFileService.RestoreDirectory = true;

                    if (openFileService.ShowDialog() == true)
                    {
                        _customTemplateSelectionItem.FileName = openFileService.FileName;
                        _customTemplateSelectionItem.ItemName = Path.GetFileName(openFileService.FileName);

                        // The custom item is one shared instance, so this reference check keeps it
                        // from being listed twice when a second file is picked.
                        if (!TemplateSelectionItems.Contains(_customTemplateSelectionItem))
                        {
                            TemplateSelectionItems.Add(_customTemplateSelectionItem);
                        }

                        _selectedTemplateItem = _customTemplateSelectionItem;
                        PageSizeEnabled = false;

                        // The chosen file is loaded at once so the dialog can show the template
                        // drawing's page size and orientation. When loading returns null, the
                        // earlier sizes stay on screen.
                        var layout = LayoutTemplateSerializer.LoadTemplate(_customTemplateSelectionItem.FileName, Facade);

                        if (layout != null)
                        {
                            UpdatePageSizeForDrawingToy(layout.DrawingVm);
                        }
                    }
                }
                else if (TemplateSelectionValue.BuildingValue == _customTemplateSelectionItem)
                {
                    _selectedTemplateItem = _customTemplateSelectionItem;
                    PageSizeEnabled = false;
                }
                else if (TemplateSelectionValue.BuildingValue == _noTemplateSelectionItem)
                {
                    _selectedTemplateItem = _noTemplateSelectionItem;
                    PageSizeEnabled = true;
                }

                // Asks the facade to refresh the selector, whose data source returns
                // _selectedTemplateItem, so after a cancelled dialog it shows the previous item
                // again.
                Facade?.RequestRefresh(TemplateSelectionValue);
                return null;
            }
        });

        private bool _pageSizeEnabled = true;
        /// <summary>
        /// False while a template is selected, since the template supplies the page size. The
        /// setter raises a change only when the value differs.
        /// </summary>
        public bool PageSizeEnabled
        {
            get { return _pageSizeEnabled; }
            set
            {
                if (value == _pageSizeEnabled)
                {
                    return;
                }
                _pageSizeEnabled = value;
                RaisePropertyChanged(nameof(PageSizeEnabled));
            }
        }

        public bool ShowTemplateSelection { get; set; }

        public bool ShowFigureSelector { get; set; }

        private bool _customSize;
        /// <summary>
        /// Setting this to true clears the selected page name, so the page size falls back to plain
        /// width and height; SaveChanges also stores a null page name while it is true. The setter
        /// raises a change on every set, even with the same value.
        /// </summary>
        public bool CustomSize
        {
            get { return _customSize; }
            set
            {
                _customSize = value;
                if (value)
                {
                    _selectedPageSize = null;
                }
                RaisePropertyChanged(nameof(CustomSize));
            }
        }

        private double _width;

        private LengthValue _widthValue;

        public LengthValue WidthValue => _widthValue
            ?? (_widthValue = new LengthValue(() => Facade)
            {
                DataSource = () => _width,
                OnUserChanged = () =>
                {
                    // Typing a width or height re-derives orientation from the new proportions;
                    // see SetOrientation.
                    _width = WidthValue.BuildingValue;
                    SetOrientation();
                    return null;
                }
            });

        private double _height;

        private LengthValue _heightValue;

        public LengthValue HeightValue => _heightValue
            ?? (_heightValue = new LengthValue(() => Facade)
            {
                DataSource = () => _height,
                OnUserChanged = () =>
                {
                    _height = HeightValue.BuildingValue;
                    SetOrientation();
                    return null;
                }
            });

        private double _figureWidth;
        private LengthValue _figureWidthValue;

        public LengthValue FigureWidthValue => _figureWidthValue
            ?? (_figureWidthValue = new LengthValue(() => Facade)
            {
                DataSource = () => _figureWidth,
                OnUserChanged = () =>
                {
                    _figureWidth = FigureWidthValue.BuildingValue;
                    return null;
                },
                MinValue = 0.02
            });

        private double _figureHeight;
        private LengthValue _figureHeightValue;

        public LengthValue FigureHeightValue => _figureHeightValue
            ?? (_figureHeightValue = new LengthValue(() => Facade)
            {
                DataSource = () => _figureHeight,
                OnUserChanged = () =>
                {
                    _figureHeight = FigureHeightValue.BuildingValue;
                    return null;
                },
                MinValue = 0.02
            });

        private bool _definedSize;
        /// <summary>
        /// Setting this to true takes the paper name currently shown by PageSizes and recomputes
        /// width and height for it and the current orientation.
        /// </summary>
        public bool DefinedSize
        {
            get { return _definedSize; }
            set
            {
                _definedSize = value;
                if (value)
                {
                    _selectedPageSize = PageSizes.CurrentSelection;
                    SetWidthHeight();
                }

                RaisePropertyChanged(nameof(DefinedSize));
            }
        }

        private string _selectedPageSize;
        private SelectableValue<string> _pageSizes;

        /// <summary>
        /// Paper names come from the profile's page sizes. With no page name selected, the current
        /// value falls back to the name of PaperKind.Letter.
        /// </summary>
        public SelectableValue<string> PageSizes => _pageSizes
            ?? (_pageSizes = new SelectableValue<string>(false, () => OverwriteSettingsProfile<PageLayoutSettings>.Instance.GetPageSizes().Select(p => p.PaperName), () => _selectedPageSize ?? PaperKind.Letter.ToString(), () => Strings.Paper_Size)
            {
                OnUserChanged = () =>
                {
                    _selectedPageSize = PageSizes.BuildingValue;
                    SetWidthHeight();
                    return null;
                }
            });

        private PageOrientation _selectedPageOrientation;
        private SelectableValue<PageOrientation> _pageOrientations;

        public SelectableValue<PageOrientation> PageOrientations => _pageOrientations
            ?? (_pageOrientations = new SelectableValue<PageOrientation>(false, () => new List<PageOrientation> { PageOrientation.Portrait, PageOrientation.Landscape }, () => _selectedPageOrientation, () => Strings.Orientation)
            {
                OnUserChanged = () =>
                {
                    _selectedPageOrientation = PageOrientations.BuildingValue;
                    // The width and height are swapped only when they disagree with the chosen
                    // orientation. For example, 8.5 by 11 with Landscape chosen becomes 11 by 8.5,
                    // while a square page is never swapped.
                    if ((_selectedPageOrientation == PageOrientation.Landscape && _height > _width) ||
                        (_selectedPageOrientation == PageOrientation.Portrait && _width > _height))
                    {
                        SwapWidthAndHeight();
                    }
                    return null;
                },
                NamerFunc = orientation => EnumHelper.GetLocalizationKeyOrientation(orientation).Translate()
            });

        /// <summary>
        /// A new command is built on every get. The dialog closes before any work starts, so a
        /// failed template load shows its toast after the window is gone.
        /// </summary>
        public ICommand SaveChanges
        {
            get
            {
                return new AsyncDelegateCommand(async _ =>
                {
                    ForceClose();

                    // A figure saves only its figure size; a page saves orientation, size and a
                    // page name, null for a custom size. Both convert inches to profile units, so
                    // 8.5 by 11 inches is stored as 816 by 1056.
                    if (IsFigure)
                    {
                        OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureHeight = _figureHeight * InchesToUnitsRatio;
                        OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureWidth = _figureWidth * InchesToUnitsRatio;
                    }
                    else
                    {
                        OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageOrientation = _selectedPageOrientation;
                        OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageHeight = _height * InchesToUnitsRatio;
                        OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageWidth = _width * InchesToUnitsRatio;
                        OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageName = CustomSize ? null : _selectedPageSize;
                    }

                    // Creating a new drawing requires new-drawing settings and no existing drawing
                    // view model; every other case resizes DrawingToyVm.
                    if (DrawingToyVm == null && _newDrawingSettings != null)
                    {
                        if (ShowTemplateSelection)
                        {
                            OverwriteSettingsProfile<PageLayoutSettings>.Instance.TemplateName = _selectedTemplateItem.FileName;
                        }

                        // The template is loaded again from its file at save time, and the new
                        // drawing is built from its contents. A file that no longer loads stops
                        // here with a warning toast, after the profile has already been updated.
                        if (_selectedTemplateItem == _customTemplateSelectionItem)
                        {
                            var layoutTemplateSerializer = LayoutTemplateSerializer.LoadTemplate(_selectedTemplateItem.FileName, Facade);

                            if (layoutTemplateSerializer != null)
                            {
                                var cmd = new LoadLayoutTemplateCommand(Facade, layoutTemplateSerializer.DrawingVm, layoutTemplateSerializer.DrawingItems, Strings.Drawing + "1", _newDrawingSettings);
                                await cmd.Run();
                                // Waiting for the building change queue lets the new drawing
                                // finish building before its editor opens.
                                await Facade.WaitForBuildingChangeQueueToCatchUp();

                                Injector.GetInstance<IDrawingManager>().ShowEditor(cmd.NewDrawingToy);
                            }
                            else
                            {

                                var showExclamationMessagePayload = new ExclamationShowToastPayload(Strings.Unable_to_Load_File, ToastSeverity.Warning);
                                Aggregator.GetEvent<ShowToastEvent>().Publish(showExclamationMessagePayload);
                                return;
                            }
                        }
                        else
                        {
                            var cmd = new AddDrawingCommand(Facade, _newDrawingSettings);
                            await cmd.Run();
                            await Facade.WaitForBuildingChangeQueueToCatchUp();

                            Injector.GetInstance<IDrawingManager>().ShowEditor(cmd.NewDrawingToy);
                        }
                    }
                    else
                    {
                        // The existing drawing is resized with the values just written to the
                        // profile, so these are in profile units and not inches; figures pass
                        // their figure size instead of the page size.
                        await new SetDrawingSizeAndOrientationCommand(
                            DrawingToyVm.Toy,
                            OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageName,
                            OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageOrientation,
                                IsFigure ? OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureWidth : OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageWidth,
                                IsFigure ? OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureHeight : OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageHeight,
                            Facade).Run();
                    }
                });
            }
        }

        private bool _isFigure;
        /// <summary>
        /// Changing this also rewrites the drawing type on the new-drawing settings and on the
        /// existing drawing, whichever are present, so the choice takes effect before saving.
        /// </summary>
        public bool IsFigure
        {
            get { return _isFigure; }
            set
            {
                if (value == _isFigure)
                {
                    return;
                }

                _isFigure = value;

                if (_newDrawingSettings != null)
                {
                    _newDrawingSettings.DrawingType = IsFigure ? DrawingType.Figure : DrawingType.Drawing;
                }

                if (DrawingToyVm != null)
                {
                    DrawingToyVm.DrawingType = IsFigure ? DrawingType.Figure : DrawingType.Drawing;
                }

                RaisePropertyChanged(nameof(IsFigure));
            }
        }

        /// <summary>
        /// Closes without writing anything to the profile or the drawing.
        /// </summary>
        public ICommand Cancel => new DelegateCommand(ForceClose);

        public override string Title => Strings.Document_Settings;

        /// <summary>
        /// Does nothing for a custom size, whose page name is null. The fields are changed directly
        /// rather than through the LengthValue objects, so both editors are refreshed afterwards.
        /// </summary>
        private void SetWidthHeight()
        {
            if (_selectedPageSize != null)
            {
                var size = OverwriteSettingsProfile<PageLayoutSettings>.Instance.GetSizeForPageSettings(_selectedPageOrientation, _selectedPageSize);
                _width = size.Width / PaperSizeValueToInchRatio;
                _height = size.Height / PaperSizeValueToInchRatio;

                WidthValue.ProcessorRefresh();
                HeightValue.ProcessorRefresh();
            }
        }

        /// <summary>
        /// Wider than tall means Landscape, and anything else, a square included, means Portrait:
        /// 11 by 8.5 gives Landscape and 8 by 8 gives Portrait.
        /// </summary>
        private void SetOrientation()
        {
            if (_width > _height)
            {
                _selectedPageOrientation = PageOrientation.Landscape;
            }
            else
            {
                _selectedPageOrientation = PageOrientation.Portrait;
            }

            PageOrientations.ProcessorRefresh();
        }

        /// <summary>
        /// The editors are refreshed after the swap because the fields change behind their
        /// DataSource lambdas.
        /// </summary>
        private void SwapWidthAndHeight()
        {
            var tmpHeight = _height;
            _height = _width;
            _width = tmpHeight;

            HeightValue.ProcessorRefresh();
            WidthValue.ProcessorRefresh();
        }

        /// <summary>
        /// Loads page orientation, page name and sizes in inches from the given drawing, or from
        /// the profile when it is null. It is called at init with DrawingToyVm and after a template
        /// file is picked, with the template's drawing.
        /// </summary>
        private void UpdatePageSizeForDrawingToy(DrawingToyViewModel drawingToyViewModel)
        {
            if (drawingToyViewModel != null)
            {
                _selectedPageOrientation = drawingToyViewModel.PageOrientation;
                _selectedPageSize = drawingToyViewModel.PageName;
                
                Facade?.RequestRefresh(PageOrientations);
                Facade?.RequestRefresh(PageSizes);
            }

            // With only a pagename saved use that pagename to set the size.
            if (!string.IsNullOrWhiteSpace(_selectedPageSize) && (drawingToyViewModel == null || drawingToyViewModel.DrawingType != DrawingType.Figure))
            {
                CustomSize = false;
                DefinedSize = true;

                SetWidthHeight();

                _figureWidth = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureWidth / InchesToUnitsRatio;
                _figureHeight = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureHeight / InchesToUnitsRatio;
            }
            else
            {
                // CustomSize = true clears _selectedPageSize here. For example, a figure drawing
                // named "A4", or a blank page name, ends up custom with a null name, and the final
                // two lines keep it custom.
                CustomSize = true;
                DefinedSize = false;

                if (drawingToyViewModel != null)
                {
                    _width = drawingToyViewModel.PageWidth / InchesToUnitsRatio;
                    _height = drawingToyViewModel.PageHeight / InchesToUnitsRatio;

                    // For an existing drawing in custom mode, the figure size starts equal to the
                    // page size.
                    _figureWidth = _width;
                    _figureHeight = _height;
                }
                else
                {
                    _width = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageWidth / InchesToUnitsRatio;
                    _height = OverwriteSettingsProfile<PageLayoutSettings>.Instance.PageHeight / InchesToUnitsRatio;

                    _figureWidth = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureWidth / InchesToUnitsRatio;
                    _figureHeight = OverwriteSettingsProfile<PageLayoutSettings>.Instance.FigureHeight / InchesToUnitsRatio;
                }
            }

            // Re-derives both flags from whether a page name survived the branches above, so the
            // two flags are always opposite when this method returns.
            CustomSize = _selectedPageSize == null;
            DefinedSize = !CustomSize;
        }
    }

    /// <summary>
    /// One entry in the template selector: ItemName is the text shown, and FileName is the template
    /// path, left unset for the None and From Disk entries.
    /// </summary>
    public class TemplateSelectionItem : GarsaliaLightVmBase
    {
        private string _itemName;
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                // Raises a change only when the name actually changes, so renaming the reused
                // custom item to the same file name stays silent.
                if (value != _itemName)
                {
                    _itemName = value;
                    RaisePropertyChanged(nameof(ItemName));
                }
            }
        }

        public string FileName { get; set; }
    }
}
