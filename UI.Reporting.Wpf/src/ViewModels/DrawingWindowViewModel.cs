/*
 * Backs the layout editor window: it holds one DrawingViewModel, a DrawingSelectionManager and a
 * property panel, and routes editing actions into commands run through the Facade. Tool-mode flags
 * change the override cursor and whether drawing items can be selected, and NewFeature uses them
 * to pick which annotation to add. Adding items follows a fixed path: run the command, wait for
 * the change queue and refreshes, wrap each new cubby's toy, then make those items the selection.
 * Each selection change rebuilds the property panel contents and the position-and-size view model.
 * Closing tears these pieces down in order and then disposes the view model.
 */
using Prism.Commands;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Drawings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Injection.Services.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Interfaces.Settings;
using UI.Localization;
using UI.Reporting.Wpf.Helpers;
using UI.Reporting.Wpf.PromptSteps;
using UI.Navigation.ViewModels;
using UI.Navigation.ViewModels.Tree;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.ViewModels
{
    public class DrawingWindowViewModel : ViewBoss
    {
        /// <summary>
        /// Backing field for DrawingViewModel; its setter has no equality check and runs Init on
        /// every assignment.
        /// </summary>
        private DrawingViewModel _drawingViewModel;
        /// <summary>
        /// Built with DrawingViewEvents.Disposed as its argument; EnableEditMode and
        /// DisableEditMode fire EditModeChanged with true or false through it, and Closing disposes
        /// it.
        /// </summary>
        public EventManagerWithParameter<DrawingViewEvents> EventManager { get; set; }

        private bool _propPaneShowing = true;
        private bool _layerPaneShowing = true;
        private bool _alignToDrawing = true;
        /// <summary>
        /// Consumed by Init, which loads it and then clears it to null so the same toy is not
        /// loaded twice.
        /// </summary>
        private DrawingToy _pendingDrawingToy;
        /// <summary>
        /// Passed as the last argument of every AlignDrawingItemsCommand in the ribbon commands.
        /// </summary>
        private bool _alignToSelection = false;

        /// <summary>
        /// Token returned when the constructor registers SelectionChangedActions; OnDispose
        /// disposes it.
        /// </summary>
        private readonly IDisposable _selectionChangedToken;

        private DrawingSelectionManager _selectionManager;
        /// <summary>
        /// Skips both the assignment and the notification when the same instance is assigned again.
        /// </summary>
        public DrawingSelectionManager SelectionManager
        {
            get { return _selectionManager; }
            set
            {
                if (value == _selectionManager)
                    return;

                _selectionManager = value;
                RaisePropertyChanged(nameof(SelectionManager));
            }
        }

        private IPropertyPanel _propertyPanel;

        private Cursor _overrideCursor;
        /// <summary>
        /// Starts true, while IsSelectionEnabled starts false until LoadDrawing calls
        /// SetSelectable(true).
        /// </summary>
        private bool _selectionMode = true;
        private bool _textMode;
        private bool _ellipseMode;
        private bool _rectangleMode;
        private bool _lineMode;
        /// <summary>
        /// Filled the first time GetDrawingWindow finds a window. Because it is weak, the window
        /// can still be collected; after that GetDrawingWindow returns null and does not search
        /// again.
        /// </summary>
        private WeakReference<IGarsaliaWindow> _drawingWindowRef;

        /// <summary>
        /// Order matters here. DrawingViewModel is assigned first, and its setter runs Init while
        /// no toy is pending. The selection manager needs Facade, which the base constructor has
        /// set. Its SelectionChanged handler is registered next. PropertyPanel is created last, and
        /// the handler reaches it through a null check.
        /// </summary>
        public DrawingWindowViewModel(IFacade facade)
            : base(new WindowParameters(), facade: facade)
        {
            DrawingViewModel = new DrawingViewModel();
            SelectionManager = new DrawingSelectionManager(Facade);
            EventManager = new EventManagerWithParameter<DrawingViewEvents>(DrawingViewEvents.Disposed);
            _selectionChangedToken = SelectionManager.EventManager.Register(DrawingSelectionEvents.SelectionChanged, SelectionChangedActions);
            PropertyPanel = new PropertyMapViewModel(Facade);
        }

        /// <summary>
        /// Loads into the existing DrawingViewModel rather than replacing it. SetSelectable only
        /// walks the items when the enabled state actually changes.
        /// </summary>
        public void LoadDrawing(DrawingToy toy)
        {
            DrawingViewModel.LoadFromToy(toy);
            // I wish this was enabled on a seperate call someone, but lets be sensible and just  enable it here
            SetSelectable(true);
        }

        /// <summary>
        /// Disposes the selection token before base cleanup; Closing reaches this through
        /// Dispose().
        /// </summary>
        protected override void OnDispose()
        {
            _selectionChangedToken.Dispose();

            base.OnDispose();
        }

        /// <summary>
        /// Each pane and alignment flag below raises PropertyChanged only when the stored value
        /// changes, so setting the current value again is a no-op.
        /// </summary>
        public bool PropPaneShowing
        {
            get
            {
                return _propPaneShowing;
            }
            set
            {
                if (_propPaneShowing == value)
                    return;

                _propPaneShowing = value;
                RaisePropertyChanged(nameof(PropPaneShowing));
            }
        }

        public bool LayerPaneShowing
        {
            get
            {
                return _layerPaneShowing;
            }
            set
            {
                if (_layerPaneShowing == value)
                    return;

                _layerPaneShowing = value;
                RaisePropertyChanged(nameof(LayerPaneShowing));
            }
        }
        
        public bool AlignToDrawing
        {
            get
            {
                return _alignToDrawing;
            }
            set
            {
                if (_alignToDrawing == value)
                    return;

                _alignToDrawing = value;
                RaisePropertyChanged(nameof(AlignToDrawing));
            }
        }

        public bool AlignToSelection
        {
            get { return _alignToSelection; }
            set
            {
                if (_alignToSelection == value)
                {
                    return;
                }

                _alignToSelection = value;
                RaisePropertyChanged(nameof(AlignToSelection));
            }
        }

        /// <summary>
        /// Every assignment notifies bindings and calls Init, even when the same instance is
        /// assigned again.
        /// </summary>
        public DrawingViewModel DrawingViewModel
        {
            get { return _drawingViewModel; }
            set
            {
                _drawingViewModel = value;
                RaisePropertyChanged(nameof(DrawingViewModel));

                Init();
            }
        }

        /// <summary>
        /// Replaced on each selection change by SelectionChangedActions, which disposes the old
        /// instance first; it is null while nothing is selected.
        /// </summary>
        public DrawingItemPositionAndSizeViewModel PositionAndSize { get; set; }

        #region Property Panel

        public IPropertyPanel PropertyPanel
        {
            get { return _propertyPanel; }
            private set
            {
                if (value == _propertyPanel)
                    return;

                _propertyPanel = value;
                RaisePropertyChanged(nameof(PropertyPanel));
            }
        }

        /// <summary>
        /// Builds a new list on every read: one menu item per DrawingToyViewModel the Facade knows
        /// about, each pointing back at this window view model. Two reads return different
        /// instances.
        /// </summary>
        public List<DrawingToyMenuItem> DrawingsInJob
        {
            get
            {
                List<DrawingToyMenuItem> menu = new List<DrawingToyMenuItem>();
                var drawings = Facade.AllToyViewModelsOfType<DrawingToyViewModel>().ToList();
                foreach (var tvm in drawings)
                {
                    menu.Add(new DrawingToyMenuItem { WindowVm = this, DrawingToyViewModel = tvm });
                }
                return menu;
            }
        }

        #endregion



        /// <summary>
        /// Private setter; only SetSelectable changes it.
        /// </summary>
        public bool IsSelectionEnabled { get; private set; }

        /// <summary>
        /// Sets Selectable on every current drawing item and then records the state. A repeated
        /// call with the same value returns before touching any item, so items added since the last
        /// change keep whatever Selectable value they had.
        /// </summary>
        public void SetSelectable(bool newState)
        {
            if (IsSelectionEnabled == newState)
                return;

            foreach (var itemVm in DrawingViewModel.DrawingItems)
            {
                itemVm.Selectable = newState;
            }

            IsSelectionEnabled = newState;
        }

        /// <summary>
        /// SelectionMode sets this to null when it is switched on; the drawing-tool modes set it to
        /// their own cursors.
        /// </summary>
        public Cursor OverrideCursor
        {
            get { return _overrideCursor; }
            set
            {
                if (value == _overrideCursor)
                    return;

                _overrideCursor = value;
                RaisePropertyChanged(nameof(OverrideCursor));
            }
        }

        /// <summary>
        /// Turning the mode on clears the cursor override and makes items selectable. Turning it
        /// off only disables selection and leaves the cursor as it was. The mode setters do not
        /// reset one another, so setting one mode to true leaves the other flags unchanged.
        /// </summary>
        public bool SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                if (value == _selectionMode)
                    return;

                _selectionMode = value;
                if (value)
                {
                    OverrideCursor = null;
                    SetSelectable(true);
                }
                else
                {

                    SetSelectable(false);
                }

                RaisePropertyChanged(nameof(SelectionMode));



            }
        }

        /// <summary>
        /// True sets the I-beam cursor; false leaves the current cursor in place.
        /// </summary>
        public bool TextMode
        {
            get { return _textMode; }
            set
            {
                if (value == _textMode)
                    return;

                _textMode = value;
                if (value)
                    OverrideCursor = Cursors.IBeam;

                RaisePropertyChanged(nameof(TextMode));
            }
        }

        /// <summary>
        /// The precision cursor is looked up through the injected ICursorManager on every switch-on
        /// and cast to a WPF Cursor; switching the mode off leaves the cursor as it was.
        /// </summary>
        public bool EllipseMode
        {
            get { return _ellipseMode; }
            set
            {
                if (_ellipseMode == value)
                    return;

                _ellipseMode = value;
                if (value)
                    OverrideCursor = (Cursor)Injector.GetInstance<ICursorManager>().GetCursor(SaCursors.Precision);

                RaisePropertyChanged(nameof(EllipseMode));
            }
        }

        /// <summary>
        /// Same cursor handling as EllipseMode.
        /// </summary>
        public bool RectangleMode
        {
            get { return _rectangleMode; }
            set
            {
                if (_rectangleMode == value)
                    return;

                _rectangleMode = value;
                if (value)
                    OverrideCursor = (Cursor)Injector.GetInstance<ICursorManager>().GetCursor(SaCursors.Precision);

                RaisePropertyChanged(nameof(RectangleMode));
            }
        }

        /// <summary>
        /// Same cursor handling as EllipseMode.
        /// </summary>
        public bool LineMode
        {
            get { return _lineMode; }
            set
            {
                if (_lineMode == value)
                    return;

                _lineMode = value;
                if (value)
                    OverrideCursor = (Cursor)Injector.GetInstance<ICursorManager>().GetCursor(SaCursors.Precision);

                RaisePropertyChanged(nameof(LineMode));
            }
        }

        /// <summary>
        /// Used by the drawingtoolbar to add a new feature.
        /// </summary> 
        public async void NewFeature()
        {
            // Without a loaded toy there is nowhere to add an annotation, so nothing happens.
            if (DrawingViewModel.Toy != null)
            {
                // Only the first true flag is used, checked in the order Ellipse, Text, Rectangle,
                // Line. With TextMode and LineMode both true, a text annotation is added.
                if (EllipseMode)
                {
                    //Add the item
                    await AddItemAndSetSelection(new AddDrawingAnnotationCommand(Facade, DrawingViewModel.Toy, AnnotationType.Ellipse));
                }
                else if (TextMode)
                {
                    //Add the item
                    var cmd = new AddDrawingAnnotationCommand(Facade, DrawingViewModel.Toy, AnnotationType.Text);
                    // For text, the new item is put straight into edit mode once it has been added
                    // and selected. EnableEditMode does nothing while LockEditItem is set.
                    await AddItemAndSetSelection(cmd);

                    // Make it editable
                    EnableEditMode(Facade.WaitForToyToBeWrapped(cmd.FirstNewCubbyCreated.GetToy()) as DrawingItemBaseToyViewModel);
                }
                else if (RectangleMode)
                {
                    //Add the item
                    await AddItemAndSetSelection(new AddDrawingAnnotationCommand(Facade, DrawingViewModel.Toy, AnnotationType.Rectangle));
                }
                else if (LineMode)
                {
                    //Add the item
                    await AddItemAndSetSelection(new AddDrawingAnnotationCommand(Facade, DrawingViewModel.Toy, AnnotationType.Line));
                }
            }
        }

        /// <summary>
        /// Shared by every add path in this class. The command runs through the Facade's
        /// CommandRunner, so it goes through the same runner as the other edits.
        /// </summary>
        public async Task AddItemAndSetSelection(CommandWithCubbyResultsBase cmd)
        {
            await Facade.CommandRunner.Run(cmd);

            // Wait for the relevant ViewModels to be created.
            await Facade.WaitForBuildingChangeQueueToCatchUp();
            // Both waits must finish before WaitForToyToBeWrapped is called below. Otherwise the
            // wrapped item view models for the new cubbies may not exist yet.
            await Facade.WaitForRefreshesToComplete();

            // now we have to set selection to the newly-added things.
            var newSelection =
                cmd.NewCubbiesCreated.Select(c => Facade.WaitForToyToBeWrapped(c.GetToy()) as DrawingItemBaseToyViewModel)
                    .ToList();

            // New items copy the current selection-enabled state, so items added while
            // SelectionMode is off are created unselectable.
            newSelection.ForEach(tVm => tVm.IsSelectable = IsSelectionEnabled);
            // ToList snapshots the current selection before SetSelection changes it, so the new
            // items replace whatever was selected.
            SelectionManager.SetSelection(
                newSelection,
                itemsToRemove: SelectionManager.SelectedItems.ToList());
        }


        /// <summary>
        /// Edit item should be the item ViewModel in the graphics pane to match the item in the property pane
        /// </summary>
        public DrawingItemBaseToyViewModel EditItem { get; set; }
        /// <summary>
        /// Lock edit item will prevent the operator from enable edit mode for different objects. This can be used while in a positioning mode.
        /// </summary>
        public bool LockEditItem { get; set; }

        /// <summary>
        /// Ignored entirely while LockEditItem is set. Otherwise it records the item and the new
        /// lock value, and flags the item as in edit mode. It then makes that item the only
        /// selection and fires EditModeChanged with true. The item must not be null, because its
        /// InEditMode is set directly.
        /// </summary>
        public void EnableEditMode(DrawingItemBaseToyViewModel itemToEdit, bool lockEditItem = false)
        {
            if (!LockEditItem)
            {
                EditItem = itemToEdit;
                LockEditItem = lockEditItem;
                EditItem.InEditMode = true;
                SelectionManager.SetSelection(EditItem.YieldList(), SelectionManager.SelectedItems.ToList());

                EventManager.Fire(DrawingViewEvents.EditModeChanged, true);
            }
        }

        /// <summary>
        /// Also ignored while locked. EditModeChanged with false is fired even when no item was
        /// being edited.
        /// </summary>
        public void DisableEditMode()
        {
            if (!LockEditItem)
            {
                if (EditItem != null)
                {
                    EditItem.InEditMode = false;
                    EditItem = null;
                }

                EventManager.Fire(DrawingViewEvents.EditModeChanged, false);
            }
        }

        /// <summary>
        /// Used to add a graphical view of the measured profile.
        /// </summary>
        public ICommand AddGraphicalView => new AsyncDelegateCommand<object>(async _ =>
        {
            // Expression-bodied, like the other ICommand properties here: each read of the
            // property builds a new command object.
            if (DrawingViewModel.Toy != null)
            {
                await AddItemAndSetSelection(new AddDrawingGraphicalViewCommand(Facade, DrawingViewModel.Toy));
            }
        });

        public ICommand AddImage => new AsyncDelegateCommand<object>(async _ =>
        {
            if (DrawingViewModel.Toy != null)
            {
                // The dialog is parented to the drawing window, if one is found. Multiselect lets
                // several images go into a single AddDrawingImageFilesCommand, which is then
                // selected as one group.
                IOpenFileService openFileService = Injector.GetInstance<IOpenFileService>();
                openFileService.Filter = "Image Files (*.jpg, *.jpeg, *.gif, *.png) | *.jpg; *.jpeg; *.gif; *.png";
                openFileService.RestoreDirectory = true;
                openFileService.Multiselect = true;
                openFileService.ParentWindow = GetDrawingWindow();

                // ShowDialog returns a nullable bool; comparing with true treats both cancel and
                // null as "do nothing".
                if (openFileService.ShowDialog() == true)
                {
                    AddDrawingImageFilesCommand cmd = new AddDrawingImageFilesCommand(Facade, DrawingViewModel.Toy, openFileService.FileNames.ToList());
                    await AddItemAndSetSelection(cmd);
                }
            }
        });

        /// <summary>
        /// Used to add objects to the drawing
        /// </summary> 
        public ICommand AddObjects => new AsyncDelegateCommand<object>(async _ =>
                                                                    {
                                                                        // ShowAndForget opens the add-objects view without
                                                                        // waiting for it, so the command completes right
                                                                        // away.
                                                                        if (DrawingViewModel.Toy != null)
                                                                    {
                                                                        new DrawingAddObjectsViewModel(Facade, this).ShowAndForget();
                                                                    }
                                                                });

        /// <summary>
        /// AddCallout only starts a prompt workflow and returns. The command finishes before the
        /// user has done anything.
        /// </summary>
        public ICommand AddCalloutCommand => new AsyncDelegateCommand<object>(async _ =>
                                                                        {
                                                                            AddCallout(false);
                                                                        });

        public ICommand AddRegionalCalloutCommand => new AsyncDelegateCommand<object>(async _ =>
                                                                        {
                                                                            AddCallout(true);
                                                                        });

        /// <summary>
        /// Builds a three-step prompt. The first step picks a graphical view into one holder. The
        /// second creates a group node into another holder. The final callout step reads both
        /// holders. The two ToyHolder objects are the only link between the steps.
        /// </summary>
        private void AddCallout(bool regional)
        {
            // Selection mode must be on so the first step can pick a graphical view by selecting
            // it.
            SelectionMode = true;

            // Captured before the workflow starts so the edit state can be put back when it ends.
            var saveItem = EditItem;
            ToyHolder<Node> groupNode = new ToyHolder<Node>();
            ToyHolder<DrawingGraphicalBase> view = new ToyHolder<DrawingGraphicalBase>();

            // The group is created under the first holder of the loaded drawing toy; its name is
            // the localized Callouts string followed by "1".
            List<IPromptStep> steps = new List<IPromptStep>
                {
                     new SelectDrawingGraphicsStep(view, this),
                     new AddToyStep<Node>(() => new CreateGroupCommand(Facade, DrawingViewModel.Toy.GetFirstHolderOfMe(), null, -1, UI.Localization.Strings.Callouts + "1"),groupNode ),
                };

            // The flag only chooses the last step; the view selection and group creation are the
            // same for both callout kinds.
            if (regional)
            {
                steps.Add(new AddDrawingRegionalCalloutStep(groupNode, view));
            }
            else
            {
                steps.Add(new AddDrawingCalloutStep(groupNode, view));
            }


            PromptWorkflow flow = new PromptWorkflow(Facade, steps, () => Strings.Create_Callouts);

            // Runs when the workflow ends.
            flow.DoWhenEnded(() =>
            {
                // Cleared first because EnableEditMode and DisableEditMode do nothing while it is
                // set; without this line the restore below could be skipped.
                LockEditItem = false;

                if (saveItem == null)
                {
                    DisableEditMode();
                }
                else
                {
                    EnableEditMode(saveItem);
                }
            });

            // Hands the workflow to the Facade's PromptingManager, which drives the steps from
            // here.
            Facade.PromptingManager.BeginPrompt(flow);
        }

        /// <summary>
        /// Searches the application's open windows for the first IDrawingWindow only until one is
        /// found and cached. If Application.Current is null or no drawing window is open, it
        /// returns null and searches again on the next call.
        /// </summary>
        private IGarsaliaWindow GetDrawingWindow()
        {
            if (_drawingWindowRef == null)
            {
                IDrawingWindow drawingWindow = System.Windows.Application
                        .Current?.Windows
                        .OfType<IDrawingWindow>()
                        .FirstOrDefault();

                if (drawingWindow != null)
                {
                    _drawingWindowRef = new WeakReference<IGarsaliaWindow>(drawingWindow);
                }
            }

            IGarsaliaWindow drawingWindow1 = null;
            _drawingWindowRef?.TryGetTarget(out drawingWindow1);

            return drawingWindow1;
        }

        #region Drawing Mode

        /// <summary>
        /// Opens document settings for a new plain drawing. If the dialog produced a drawing view
        /// model, that drawing's toy is loaded into this window; otherwise nothing changes.
        /// </summary>
        public ICommand NewDrawing => new AsyncDelegateCommand<object>(async _ =>
        {
            DocumentSettingsViewModel documentSettingsVm = new DocumentSettingsViewModel(new NewDrawingSettings { DrawingType = DrawingType.Drawing, QuickDrawing = false }, GetDrawingWindow());

            await documentSettingsVm.Show();
            if (documentSettingsVm.DrawingToyVm != null)
            {
                LoadDrawing(documentSettingsVm.DrawingToyVm.GetToy() as DrawingToy);
            }
        });

        /// <summary>
        /// Same flow as NewDrawing, for a title page.
        /// </summary>
        public ICommand NewTitlePage => new AsyncDelegateCommand<object>(async _ =>
        {
            DocumentSettingsViewModel documentSettingsVm = new DocumentSettingsViewModel(new NewDrawingSettings { DrawingType = DrawingType.TitlePage, QuickDrawing = false }, GetDrawingWindow());
            await documentSettingsVm.Show();
            if (documentSettingsVm.DrawingToyVm != null)
            {
                LoadDrawing(documentSettingsVm.DrawingToyVm.GetToy() as DrawingToy);
            }
        });

        /// <summary>
        /// Same flow as NewDrawing, for a page template.
        /// </summary>
        public ICommand NewPageLayout => new AsyncDelegateCommand<object>(async _ =>
        {
            DocumentSettingsViewModel documentSettingsVm = new DocumentSettingsViewModel(new NewDrawingSettings { DrawingType = DrawingType.PageTemplate, QuickDrawing = false }, GetDrawingWindow());
            await documentSettingsVm.Show();
            if (documentSettingsVm.DrawingToyVm != null)
            {
                LoadDrawing(documentSettingsVm.DrawingToyVm.GetToy() as DrawingToy);
            }
        });

        /// <summary>
        /// A null result from the dialog means nothing was chosen. The load command is run directly
        /// rather than through CommandRunner. The change-queue wait lets the new drawing toy settle
        /// before it is loaded.
        /// </summary>
        public ICommand LoadTemplate => new AsyncDelegateCommand<object>(async _ =>
        {
            var loadTemplate = LayoutTemplateSerializer.LoadTemplateUsingDialog(Facade, "", "*.*", GetDrawingWindow());

            if (loadTemplate != null)
            {
                var cmd = new LoadLayoutTemplateCommand(Facade, loadTemplate.DrawingVm, loadTemplate.DrawingItems);
                await cmd.Run();
                await Facade.WaitForBuildingChangeQueueToCatchUp();
                LoadDrawing(cmd.NewDrawingToy);
            }
        });

        /// <summary>
        /// Serializes the loaded drawing's view model and offers a save dialog whose filter depends
        /// on the drawing type.
        /// </summary>
        public ICommand SaveTemplate => new DelegateCommand(() =>
        {
            // Construct new template from the current drawingVm and items
            var l = new LayoutTemplateSerializer(DrawingViewModel.ViewModel);

            // Stays empty for any DrawingType not listed in the switch, and is passed to the
            // dialog as it is.
            string fileInfo = "";
            switch (DrawingViewModel.ViewModel.DrawingType)
            {
                case DrawingType.Drawing:
                    fileInfo = Strings.Drawing + " (*.ind)|*.ind";
                    break;
                case DrawingType.TitlePage:
                    fileInfo = Strings.Title_Page + @" (*.int)|*.int";
                    break;
                case DrawingType.PageTemplate:
                    fileInfo = Strings.Page_Template + @" (*.inp)|*.inp";
                    break;
            }

            LayoutTemplateSerializer.SaveTemplateDialog(l, fileInfo);
        });

        /// <summary>
        /// Clears Default on every DrawingToyViewModel, then marks the loaded one. A PageTemplate
        /// is saved as the default page template; every other type, Drawing included, is saved as
        /// the default title page.
        /// </summary>
        public ICommand SetAsDefault => new DelegateCommand(() =>
        {
            // Construct new template from the current drawingVm and items
            var l = new LayoutTemplateSerializer(DrawingViewModel.ViewModel);

            // Any default drawings are no longer default
            Facade.AllToyViewModels.OfType<DrawingToyViewModel>().ForEach(d => d.Default = false);

            DrawingViewModel.ViewModel.Default = true;

            // Set it as the new default
            if (DrawingViewModel.ViewModel.DrawingType == DrawingType.PageTemplate)
            {
                LayoutTemplateSerializer.SaveAsDefaultPageTemplate(l);
            }
            else
            {
                LayoutTemplateSerializer.SaveAsDefaultTitlePage(l);
            }
        });

        /// <summary>
        /// Runs the default-drawing command for a title page and loads its resulting toy.
        /// </summary>
        public ICommand RestoreFactoryDefaultTitlePage => new DelegateCommand(async () =>
        {
            var cmd = new GetOrAddDefaultDrawingCommand(Facade, DrawingType.TitlePage, true);
            await cmd.Run();
            LoadDrawing(cmd.ResultDrawingToy);
        });

        /// <summary>
        /// Same as RestoreFactoryDefaultTitlePage, for a page template.
        /// </summary>
        public ICommand RestoreFactoryDefaultPageTemplate => new DelegateCommand(async () =>
        {
            var cmd = new GetOrAddDefaultDrawingCommand(Facade, DrawingType.PageTemplate, true);
            await cmd.Run();
            LoadDrawing(cmd.ResultDrawingToy);
        });

        #endregion

        #region Ribbon Menu

        /// <summary>
        /// Each alignment command casts the selected items' toys to DrawingItemBase; a toy of
        /// another type becomes null in the list. Every command passes the AlignToSelection flag
        /// and runs through CommandRunner.
        /// </summary>
        public ICommand AlignTop => new DelegateCommand(async () =>
        {
            AlignDrawingItemsCommand alignment = new AlignDrawingItemsCommand(Facade, DrawingViewModel.Toy, SelectionManager.SelectedItems.Select(s => s.GetToy() as DrawingItemBase).ToList(), AlignmentType.Top, AlignToSelection);
            await Facade.CommandRunner.Run(alignment);
        });

        public ICommand AlignLeft => new DelegateCommand(async () =>
        {
            AlignDrawingItemsCommand alignment = new AlignDrawingItemsCommand(Facade, DrawingViewModel.Toy, SelectionManager.SelectedItems.Select(s => s.GetToy() as DrawingItemBase).ToList(), AlignmentType.Left, AlignToSelection);
            await Facade.CommandRunner.Run(alignment);
        });

        public ICommand AlignMiddle => new DelegateCommand(async () =>
        {
            AlignDrawingItemsCommand alignment = new AlignDrawingItemsCommand(Facade, DrawingViewModel.Toy, SelectionManager.SelectedItems.Select(s => s.GetToy() as DrawingItemBase).ToList(), AlignmentType.Middle, AlignToSelection);
            await Facade.CommandRunner.Run(alignment);
        });

        public ICommand AlignCenter => new DelegateCommand(async () =>
        {
            AlignDrawingItemsCommand alignment = new AlignDrawingItemsCommand(Facade, DrawingViewModel.Toy, SelectionManager.SelectedItems.Select(s => s.GetToy() as DrawingItemBase).ToList(), AlignmentType.Center, AlignToSelection);
            await Facade.CommandRunner.Run(alignment);
        });

        public ICommand AlignBottom => new DelegateCommand(async () =>
        {
            AlignDrawingItemsCommand alignment = new AlignDrawingItemsCommand(Facade, DrawingViewModel.Toy, SelectionManager.SelectedItems.Select(s => s.GetToy() as DrawingItemBase).ToList(), AlignmentType.Bottom, AlignToSelection);
            await Facade.CommandRunner.Run(alignment);
        });

        public ICommand AlignRight => new DelegateCommand(async () =>
        {
            AlignDrawingItemsCommand alignment = new AlignDrawingItemsCommand(Facade, DrawingViewModel.Toy, SelectionManager.SelectedItems.Select(s => s.GetToy() as DrawingItemBase).ToList(), AlignmentType.Right, AlignToSelection);
            await Facade.CommandRunner.Run(alignment);
        });

        #endregion

        /// <summary>
        /// A null or empty drop list does nothing. Items go into the passed toy, not necessarily
        /// the loaded one, and are not selected afterwards.
        /// </summary>
        public async void HandleToyDrop(DrawingToy toy, List<Toy> droppedToys)
        {
            if (droppedToys?.Any() == true)
                await Facade.CommandRunner.Run(new AddDrawingItemCommand(Facade, toy, droppedToys));
        }

        /// <summary>
        /// Same add-and-select path as AddImage, but with file paths supplied by the caller instead
        /// of a dialog.
        /// </summary>
        public async Task AddImageFilesToDrawing(List<string> embeddedFiles)
        {
            var addImageCommand = new AddDrawingImageFilesCommand(Facade, DrawingViewModel.Toy, embeddedFiles);
            await AddItemAndSetSelection(addImageCommand);
        }

        /// <summary>
        /// Edits the settings of the loaded drawing's view model instead of creating a new drawing.
        /// </summary>
        public ICommand EditDocumentSettings => new AsyncDelegateCommand(async _ =>
        {
            var viewModel = new DocumentSettingsViewModel(DrawingViewModel.ViewModel, GetWindow);
            await viewModel.Show();
        });

        /// <summary>
        /// Selects every drawing item, selectable or not.
        /// </summary>
        public ICommand SelectAll => new DelegateCommand(() =>
        {
            SelectionManager.SetSelection(DrawingViewModel.DrawingItems.ToList());
        });

        public ICommand DeselectAll => new DelegateCommand(() =>
        {
            SelectionManager.ClearSelection();
        });

        /// <summary>
        /// The old PositionAndSize is disposed before anything else. The panel is then loaded with
        /// the new selection, and the new PositionAndSize is built from that panel and a snapshot
        /// of the selected items. With an empty selection PositionAndSize becomes null.
        /// </summary>
        private void SelectionChangedActions()
        {
            PositionAndSize?.Dispose();
            PropertyPanel?.LoadItems(SelectionManager.SelectedItems);
            PositionAndSize = SelectionManager.SelectedItems.Any() ? new DrawingItemPositionAndSizeViewModel(PropertyPanel, SelectionManager.SelectedItems.ToList()) : null;
            RaisePropertyChanged(nameof(PositionAndSize)); // shouldn't be required but covers the code above being changed

        }

        /// <summary>
        /// Finalise and ready drawing window.
        /// </summary>
        private void Init()
        {
            // Only acts if a toy is pending; the constructor's first assignment of
            // DrawingViewModel passes through here with nothing to load.
            if (_pendingDrawingToy != null)
            {
                LoadDrawing(_pendingDrawingToy);
                _pendingDrawingToy = null;
            }
        }

        public override string Title
        {
            get
            {
                return Strings.Layout_Editor;
            }
        }

        /// <summary>
        /// Edit mode is turned off first, while EventManager can still fire EditModeChanged. The
        /// selection is cleared before its manager is disposed. Dispose() then runs OnDispose,
        /// which releases the selection token. DisableEditMode does nothing if LockEditItem is
        /// still set.
        /// </summary>
        public override bool Closing()
        {
            DisableEditMode();
            DrawingViewModel?.Dispose();
            PositionAndSize?.Dispose();

            SelectionManager?.ClearSelection();
            SelectionManager?.Dispose();

            PropertyPanel?.Dispose();

            EventManager?.Dispose();
            
            Dispose();
            return base.Closing();
        }

        #region Clipboard

        /// <summary>
        /// Resolved from the injector on every access. The copy buffer lives on that object, not on
        /// this view model.
        /// </summary>
        private DrawingManager DrawingManager
        {
            get
            {
                return Injector.GetInstance<DrawingManager>();
            }
        }

        /// <summary>
        /// Copies a snapshot of the current selection into the shared buffer.
        /// </summary>
        public ICommand Copy => new DelegateCommand(() => CopyItems(SelectionManager.SelectedItems.ToList()));

        /// <summary>
        /// Copies first, so the buffer holds the items before their holders are deleted. The delete
        /// command is run directly rather than through CommandRunner.
        /// </summary>
        public ICommand Cut => new DelegateCommand(() =>
        {
            var toCopy = SelectionManager.SelectedItems.ToList();
            CopyItems(toCopy);
            new DeleteCommand(Facade, toCopy.Select(s => s.GetToy().GetFirstHolderOfMe()), DeletionMode.Default).Run();
        });

        /// <summary>
        /// A null buffer fails the count check, so nothing happens. After the paste and the
        /// change-queue wait, the selection is cleared and then set to the containers' view models,
        /// making the pasted items the only selection.
        /// </summary>
        public ICommand Paste => new DelegateCommand(async () =>
        {
            List<DrawingItemCopyContainer> copiedItems = DrawingManager.DrawingItemCopyBuffer;

            if (copiedItems?.Count() > 0)
            {
                await new PasteDrawingItemsCommand(Facade, DrawingViewModel.Toy, copiedItems).Run();
                await Facade.WaitForBuildingChangeQueueToCatchUp();
                SelectionManager.ClearSelection();
                SelectionManager.SetSelection(copiedItems.Select(c => c.ViewModel).ToList());


                //We need to copy them again as we  need them to point to the new toys
                CopyItems(copiedItems.Select(c => c.ViewModel).ToList());
            }
        });

        /// <summary>
        /// Items whose MakeCopy returns null are skipped. The buffer is replaced in full, even by
        /// an empty list, so copying with nothing selected empties it.
        /// </summary>
        private void CopyItems(List<DrawingItemBaseToyViewModel> toCopy)
        {
            List<DrawingItemCopyContainer> copiedItems = new List<DrawingItemCopyContainer>();

            foreach (var c in toCopy)
            {
                var copy = c.MakeCopy();
                if (copy != null)
                {
                    copiedItems.Add(copy);
                }
            }
            DrawingManager.DrawingItemCopyBuffer = copiedItems;
        }
        #endregion

        #region Nudge
        /// <summary>
        /// Step sizes added to or subtracted from Left and Top; a large nudge moves ten times as
        /// far as a normal one.
        /// </summary>
        private static int NudgeAmount = 1;
        private static int LargeNudgeAmount = 10;
        /// <summary>
        /// Up lowers Top and Down raises it, so Top grows downward.
        /// </summary>
        public enum NudgeDirection
        {
            Left,
            Right,
            Up,
            Down
        }
        /// <summary>
        /// Each item's position is saved before it changes, then all moved items go to MoveMany
        /// together. For example, an item with Left at 100 nudged Right with largeNudge set ends at
        /// Left 110; without it, at 101.
        /// </summary>
        public void Nudge(NudgeDirection direction, bool largeNudge = false)
        {
            var toNudge = SelectionManager.SelectedItems.ToList();
            foreach (var c in toNudge)
            {
                c.SavePositionForCommand();
                switch (direction)
                {
                    case NudgeDirection.Left:
                        c.Left -= largeNudge ? LargeNudgeAmount : NudgeAmount;
                        break;
                    case NudgeDirection.Right:
                        c.Left += largeNudge ? LargeNudgeAmount : NudgeAmount;
                        break;
                    case NudgeDirection.Up:
                        c.Top -= largeNudge ? LargeNudgeAmount : NudgeAmount;
                        break;
                    case NudgeDirection.Down:
                        c.Top += largeNudge ? LargeNudgeAmount : NudgeAmount;
                        break;
                }
            }

            DrawingViewModel.ViewModel.MoveMany(toNudge);
        }
        #endregion
    }
}
