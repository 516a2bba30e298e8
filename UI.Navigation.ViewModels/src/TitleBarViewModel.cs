/*
 * A view model for the title bar. It exposes the file, export, help, workspace-layout and
 * panel-toggle actions as bindable command and bool properties, and it registers the
 * application-wide keyboard shortcuts once, in its constructor. The composition container hands
 * out one shared instance, both as this class and as IManageProjectFiles, so code that opens or
 * imports projects elsewhere reaches the same object. The constructor's event subscriptions only
 * raise property-change notifications; the bool properties recompute from the workspace manager,
 * the drawing manager or the connection each time they are read. Command and shortcut handlers
 * read Facade or resolve a manager from Injector when they run, not when they are created, so they
 * follow whatever Facade is attached at that moment.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using static UI.BusinessLogic.KeyboardShortcuts;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Injection;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.Reports;
using UI.Interfaces.Settings;
using UI.Navigation.ViewModels.Dialog;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;
using UI.Settings;
using UI.Settings.Base;
using InputKey = UI.Interfaces.UI.Key;
using InputModifierKeys = UI.Interfaces.UI.ModifierKeys;

namespace UI.Navigation.ViewModels
{
    /// <summary>
    /// Together, these attributes export a single shared instance under two contracts. Anything
    /// importing IManageProjectFiles gets the same object, with the same Facade and subscriptions,
    /// as anything importing TitleBarViewModel.
    /// </summary>
    [Export]
    [Export(typeof(IManageProjectFiles))]
    [Shared]
    public class TitleBarViewModel : ViewBoss, IManageProjectFiles
    {
        /// <summary>
        /// OnFacadeWillDieEvent waits briefly on this task only when it is non-null and has not run
        /// to completion.
        /// </summary>
        private readonly Task _importingTask;
        /// <summary>
        /// Holds the HUD display state that the Ctrl+Alt+Shift+H shortcut last published. It starts
        /// false, so the first press publishes true. Nothing reads the state back from the
        /// subscriber side, so it only tracks this instance's own presses.
        /// </summary>
        private bool _hoopsHudShowing;

        #region Private Members

        /// <summary>
        ///     Used to disconnect connect after the ViewBoss dies
        /// </summary>
        private readonly IDisposable _connectEventToken;

        /// <summary>
        ///     Used to disconnect facade events after the ViewBoss dies
        /// </summary>
        private readonly IDisposable _facadeWillDieToken;

        /// <summary>
        ///     Used to disconnect facade events after the ViewBoss dies
        /// </summary>
        private readonly IDisposable _projectSavedEventToken;

        /// <summary>
        ///     Used to disconnect facade events after the ViewBoss dies
        /// </summary>
        private readonly IDisposable _windowStateChangedEventToken;

        /// <summary>
        /// Used to monitor when pane visibility changes.
        /// </summary>
        private readonly IDisposable _paneVisibilityChangedEventToken;

        /// <summary>
        ///     Whether the FennoVan workspace is connected
        /// </summary>
        public bool IsFennoVanConnected => FennoVanWorkSpace.IsConnected;

        /// <summary>
        ///     Recently opened files
        /// </summary>
        public RecentFilesSettings RecentFiles { get; } =
            OverwriteSettingsProfile<RecentFilesSettings>.Instance;

        /// <summary>
        /// List of current imports
        /// </summary>
        private readonly GarsaliaThreadSafeList<string> _importStatusVms = new GarsaliaThreadSafeList<string>();

        /// <summary>
        /// When this is null, the State property falls back to the settings-profile singleton.
        /// </summary>
        protected readonly ApplicationSettings _state;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// The container builds the instance through this parameterless constructor. Every
        /// subscription created below is released in OnDispose, so adding a subscription here also
        /// means adding its Dispose call there.
        /// </summary>
        [ImportingConstructor]
        public TitleBarViewModel() : base(null, "Title", true, true, true, true) //don't set parent or reallocate window
        {
            // OnFacadeWillDieEvent runs before the facade is torn down, which gives an unfinished
            // import a short wait first.
            _facadeWillDieToken = Notifier.RegisterAppEvent(AppProjectEvent.FacadeWillDie, OnFacadeWillDieEvent);

            // Saving keeps the same Facade object. Raising PropertyChanged for Facade anyway makes
            // bindings that go through it re-read their values.
            _projectSavedEventToken = Aggregator.GetEvent<SavedProjectEvent>().Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(Facade));
            });

            // The drawing and script editors can open or close outside these commands. Both
            // properties query their managers on every read and cache nothing, so raising the
            // notifications is enough to refresh the bindings.
            _windowStateChangedEventToken = Aggregator.GetEvent<WindowStateChangedEvent>().Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(DrawingEditorShowing));
                RaisePropertyChanged(nameof(ScriptEditorShowing));
            });

            _paneVisibilityChangedEventToken = Aggregator.GetEvent<PaneVisibilityChangedEvent>().Subscribe(payload =>
            {
                // Only script-output pane changes are forwarded. ScriptOutputShowing is the only
                // property here that reads pane visibility, so changes to other panes are ignored.
                if (((PaneInfo)payload).PaneType == PaneType.ScriptRunning)
                    RaisePropertyChanged(nameof(ScriptOutputShowing));
            });

            // The connection flag property reads the workspace's IsConnected on every get, so this
            // notification is all that is needed to refresh it.
            _connectEventToken = Aggregator.GetEvent<FennoVanConnect>().Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(IsFennoVanConnected));
            });

            // The shortcut handlers read Facade only when a key is pressed, so registering them
            // before any Facade is attached does no harm.
            SetUpHotKeys();
        }

        #endregion Constructor

        /// <summary>
        /// Waits at most 10 ms for an unfinished import, then lets teardown continue. Nothing in
        /// the method is awaited, so the returned task is already complete when the method returns.
        /// </summary>
        public async Task OnFacadeWillDieEvent(object param)
        {
            // A faulted or canceled task is also "not RanToCompletion", so Wait is still called on
            // it. Wait then throws, and the empty catch absorbs the exception so facade teardown
            // is not interrupted.
            if (_importingTask != null &&
                _importingTask.Status != TaskStatus.RanToCompletion)
                try
                {
                    // Wait(10) returns false when it times out. It does not cancel the import,
                    // which keeps running after this handler returns.
                    _importingTask.Wait(10);
                }
                catch
                {
                }
        }

        /// <summary>
        /// Registers the application keyboard shortcuts
        /// </summary>
        private void SetUpHotKeys()
        {
            // Each shortcut pairs a handler with a key and a modifier set. Handlers like this one
            // build a fresh user action on every press, passing the Facade that is current at that
            // moment; Ctrl+N creates the same NewFileUserAction as the OnNewFile command.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new NewFileUserAction(Facade, true, false).Execute(null), InputKey.N, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new OpenFileUserAction(Facade, null).Execute(null), InputKey.O, InputModifierKeys.Control));
            // Every read of OnFileSave builds a new DelegateCommand, so each press wraps
            // OnFileSaveAction in a new command object.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => OnFileSave.Execute(null), InputKey.S, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => OnFileSaveAs.Execute(null), InputKey.S,
                InputModifierKeys.Control | InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => OnImport.Execute(null), InputKey.I, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => OnAppClose.Execute(null), InputKey.F4, InputModifierKeys.Alt));
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                // Comparing with true makes a null Facade, which gives a null bool?, count as
                // "cannot undo". ExecuteAsync is not awaited, so the handler returns before the
                // undo finishes.
                if (Facade?.CommandRunner.Undoer.UndoLast.CanExecute(null) == true)
                    Facade?.CommandRunner.Undoer.UndoLast.ExecuteAsync(null);
            }, InputKey.Z, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                // Mirrors the undo handler: a null Facade skips the redo, and the redo runs
                // without being awaited.
                if (Facade?.CommandRunner.Redoer.RedoLast.CanExecute(null) == true)
                    Facade?.CommandRunner.Redoer.RedoLast.ExecuteAsync(null);
            }, InputKey.Y, InputModifierKeys.Control));

            ApplicationShortcuts.Push(new KeyboardShortcut(() => Facade?.UserActions.PushToPropertiesPanelUserAction.ExecuteAsync(null),
                InputKey.P, InputModifierKeys.Control));

            // This action takes its Facade through an object initializer, which assigns it after
            // construction, instead of through a constructor argument.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new PushToCriteriaPanelUserAction
            {
                Facade = Facade
            }.Execute(null), InputKey.K, InputModifierKeys.Control));

            ApplicationShortcuts.Push(new KeyboardShortcut(() => new CutToClipboardUserAction(Facade).Execute(null), InputKey.X, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new CopyToClipboardUserAction(Facade).Execute(null), InputKey.C, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new PasteFromClipboardUserAction(Facade).Execute(null), InputKey.V, InputModifierKeys.Control));

            ApplicationShortcuts.Push(new KeyboardShortcut(() => Facade?.UserActions.DeleteSelectedObjectsUserAction.ExecuteAsync(null),
                InputKey.Delete, InputModifierKeys.None));

            // Escape clears the measurement target only when one is set. With no Facade, hud is
            // null, the ?. chain yields null, and the handler returns. The same happens when a HUD
            // exists but has no target.
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                var hud = Facade?.InstManager.PrimaryHudModel;
                if (hud?.MeasurementController.MeasurementTarget == null)
                    return;

                // The command is built with a null target, which is how the current target gets
                // cleared, and it is run immediately.
                var setCommandCommand = new SetMeasurementTargetCommand(Facade, hud.Toy, null, false);

                setCommandCommand.Run();
            },
                InputKey.Escape, InputModifierKeys.None));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new SelectAllUserAction(Facade).Execute(null), InputKey.A, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => Facade?.SelectionManager.DeselectAll(SelectionSource.User), InputKey.A,
                InputModifierKeys.Control | InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new InvertCloudSelectionUserAction(Facade).Execute(null), InputKey.I, InputModifierKeys.None));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new GroupUserAction(Facade).Execute(null), InputKey.G, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new UngroupUserAction(Facade).Execute(null), InputKey.G,
                InputModifierKeys.Control | InputModifierKeys.Shift));
            // Digits 1 to 7 select preset views through GetGraphicsKeyboardShortcut, which passes
            // no modifier argument. The Ctrl+digit bindings further down reuse D1 to D5 for panel
            // toggles.
            ApplicationShortcuts.Push(GetGraphicsKeyboardShortcut(InputKey.D1, PresetView.Front));
            ApplicationShortcuts.Push(GetGraphicsKeyboardShortcut(InputKey.D2, PresetView.Back));
            ApplicationShortcuts.Push(GetGraphicsKeyboardShortcut(InputKey.D3, PresetView.Top));
            ApplicationShortcuts.Push(GetGraphicsKeyboardShortcut(InputKey.D4, PresetView.Bottom));
            ApplicationShortcuts.Push(GetGraphicsKeyboardShortcut(InputKey.D5, PresetView.Left));
            ApplicationShortcuts.Push(GetGraphicsKeyboardShortcut(InputKey.D6, PresetView.Right));
            ApplicationShortcuts.Push(GetGraphicsKeyboardShortcut(InputKey.D7, PresetView.Oblique));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => OnAppConfig.Execute(null), InputKey.T, InputModifierKeys.Alt));
            // Ctrl+R forces a refresh. Ctrl+Alt+Shift+R, at the end of this method, runs a
            // different action.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new ForceRefreshUserAction
            {
                Facade = Facade
            }.Execute(null), InputKey.R, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new GraphicsFitAllUserAction(Facade).Execute(null),
                InputKey.F, InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new GraphicsFitSelectedUserAction(Facade).Execute(null),
                InputKey.F, InputModifierKeys.None));
            // These two toggles are given the main graphics pane view model, not whichever view is
            // active, so they always act on that pane.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new ToggleDrawDirectionUserAction(Facade, Facade.MainGraphicsViewModel.GraphicsPaneViewModel).Execute(null),
                InputKey.N, InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => new ToggleDrawPointLabelsUserAction(Facade, Facade.MainGraphicsViewModel.GraphicsPaneViewModel).Execute(null),
                InputKey.L, InputModifierKeys.Shift));
            // F11 flips AdvancedPromptingEnabled on the settings singleton and calls Save right
            // away, so no separate save step is needed for this change.
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                OverwriteSettingsProfile<ApplicationSettings>.Instance.AdvancedPromptingEnabled =
                    !OverwriteSettingsProfile<ApplicationSettings>.Instance.AdvancedPromptingEnabled;
                OverwriteSettingsProfile<ApplicationSettings>.Save();
            }, InputKey.F11, InputModifierKeys.None));
            // Each panel toggle is bound to both the top-row digit and the numpad digit with Ctrl,
            // so either key works.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => TogglePropertiesShowing.Execute(null), InputKey.D1, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => TogglePropertiesShowing.Execute(null), InputKey.Numpad1, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => ToggleTreeShowing.Execute(null), InputKey.D2, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => ToggleTreeShowing.Execute(null), InputKey.Numpad2, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => TogglePlaylistShowing.Execute(null), InputKey.D3, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => TogglePlaylistShowing.Execute(null), InputKey.Numpad3, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => ToggleCriteriaShowing.Execute(null), InputKey.D4, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => ToggleCriteriaShowing.Execute(null), InputKey.Numpad4, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => OnLoadDefaultLayout.Execute(null), InputKey.D5, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => OnLoadDefaultLayout.Execute(null), InputKey.Numpad5, InputModifierKeys.Control));
            // The getter queries the drawing manager, and the setter opens or closes the editor to
            // match. Pressing Ctrl+E while the editor is open therefore sets false and closes it.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => DrawingEditorShowing = !DrawingEditorShowing,
                InputKey.E, InputModifierKeys.Control));
            // This flips the flag behind AllPanelsShowing. For example, when the flag is false,
            // one press sets it to true and raises the notification.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => AllPanelsShowing = !_hideAllVisiblePanes,
                InputKey.D0, InputModifierKeys.Control));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => AllPanelsShowing = !_hideAllVisiblePanes,
                InputKey.Numpad0, InputModifierKeys.Control));

            // F5 and F7 step backward and forward through play targets. The as-cast yields null
            // when the manager is not the concrete PlayToysManager, and the press then does
            // nothing.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => (Facade.PlayToysManager as PlayToysManager)?.PreviousPlayTarget.Execute(null), InputKey.F5, InputModifierKeys.None));
            // F6 requests a measurement only when the primary HUD is an InstrumentToyViewModel
            // that has a live instrument view model.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => (Facade.InstManager.PrimaryHudModel as InstrumentToyViewModel)?.LiveInstrumentVM?.DoMeasurementRequest(), InputKey.F6, InputModifierKeys.None));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => (Facade.PlayToysManager as PlayToysManager)?.NextPlayTarget.Execute(null), InputKey.F7, InputModifierKeys.None));
            // Backspace deletes the last measurement on the primary HUD. The ?. skips the call
            // when there is no primary HUD.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => Facade.InstManager.PrimaryHudModel?.MeasurementController.DeleteLastMeasurement.Execute(null), InputKey.Back, InputModifierKeys.None));
            // F8, F9 and F10 cycle the live instrument's acquisition profiles, targets and
            // tooling, respectively.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => Facade.InstManager.PrimaryHudModel?.LiveInstrument.CycleAcquisitionProfiles(), InputKey.F8, InputModifierKeys.None));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => Facade.InstManager.PrimaryHudModel?.LiveInstrument.CycleTargets(), InputKey.F9, InputModifierKeys.None));
            ApplicationShortcuts.Push(new KeyboardShortcut(() => Facade.InstManager.PrimaryHudModel?.LiveInstrument.CycleTooling(), InputKey.F10, InputModifierKeys.None));
            // Publishes a dump request with a null payload. Whatever subscribes to the event does
            // the actual work.
            ApplicationShortcuts.Push(new KeyboardShortcut(() => Aggregator.GetEvent<HoopsRequestForDump>().Publish(null),
                InputKey.G, InputModifierKeys.Alt | InputModifierKeys.Control | InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                // The local flag is flipped before publishing, so subscribers always receive the
                // new state.
                _hoopsHudShowing = !_hoopsHudShowing;
                Aggregator.GetEvent<HoopsToggleHudDisplay>().Publish(_hoopsHudShowing);
            }, InputKey.H, InputModifierKeys.Alt | InputModifierKeys.Control | InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                // HasRecentJobFiles guards the list, so FirstOrDefault here yields the
                // newest-listed entry rather than reacting to an empty list.
                if (RecentFiles.HasRecentJobFiles)
                {
                    RecentFiles.OpenThisFile.Execute(RecentFiles.RecentJobFiles.FirstOrDefault());
                }
                else
                {
                    // The message box service is resolved from the container when the key is
                    // pressed, and the error is shown centered on the screen.
                    IoC.Current.Container.GetInstance<IGarsaliaMessageBoxService>().ShowError(Strings.Cannot_Open_File, Strings.Cannot_open_recently_opened_file_,
                        Strings.Your_opened_file_history_is_empty__or_the_file_has_been_deleted_, UI.Interfaces.GarsaliaMessageBox.StartupLocation.CenterScreen);
                }
            }, InputKey.O, InputModifierKeys.Control | InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                // This is the import counterpart of Ctrl+Shift+O. It goes through the same
                // OpenThisFile command, but with the first recent import file.
                if (RecentFiles.HasRecentImportFiles)
                {
                    RecentFiles.OpenThisFile.Execute(RecentFiles.RecentImportFiles.FirstOrDefault());
                }
                else
                {
                    IoC.Current.Container.GetInstance<IGarsaliaMessageBoxService>().ShowError(Strings.Cannot_Import_File, Strings.Cannot_import_recently_imported_file_,
                        Strings.Your_imported_file_history_is_empty__or_the_file_has_been_deleted_, UI.Interfaces.GarsaliaMessageBox.StartupLocation.CenterScreen);
                }
            }, InputKey.I, InputModifierKeys.Control | InputModifierKeys.Shift));
            ApplicationShortcuts.Push(new KeyboardShortcut(() =>
            {
                new OnThingChangeSelectedToysAndSweepUserAction
                {
                    Facade = Facade
                }.Execute(null);
            }, InputKey.R, InputModifierKeys.Alt | InputModifierKeys.Control | InputModifierKeys.Shift));
        }

        /// <summary>
        /// Convenience method for defining a <see cref="KeyboardShortcut"/> that combines a <see cref="GarsaliaLightVmBase.Injector" />
        /// instance, a <see cref="PresetView" />, and a <see cref="InputKey" /> for a specific hotkey.
        /// </summary>
        private KeyboardShortcut GetGraphicsKeyboardShortcut(InputKey key, PresetView presetView)
        {
            // The returned handler does its lookups at press time. It does nothing when no active
            // view has graphics or when that view has orbiting disabled. Otherwise it sets the
            // preset, relative to the working frame if the view's settings ask for that and
            // relative to null if they don't.
            return new KeyboardShortcut(() =>
            {
                var graphicsView = Injector.GetInstance<IWorkspaceManager>().GetActiveViewWithGraphics();
                if (graphicsView == null)
                    return;

                var graphicsSettings = graphicsView.GetGraphicsSettings;
                if (!graphicsSettings.EnableOrbitOperator)
                    return;

                NTransform relTo = null;
                if (graphicsSettings.RelativeToWorkingFrame)
                    relTo = Facade.Building.Converter.WorkingFrame;

                graphicsView.GetGraphicsPane.SetPresetView(presetView, true, relTo);
            }, key);
        }

        /// <summary>
        /// When _state is unset, this returns the shared settings-profile instance.
        /// </summary>
        public ApplicationSettings State => _state ?? OverwriteSettingsProfile<ApplicationSettings>.Instance;

        /// <summary>
        /// Assigning the Facade it already holds is ignored. Switching to null still updates the
        /// base, but it does not raise the AllPanelsShowing notification.
        /// </summary>
        public override IFacade Facade
        {
            get => base.Facade;
            set
            {
                if (value == Facade) return;

                base.Facade = value;

                if (value != null)
                {
                    // Each time a non-null Facade is attached, AllPanelsShowing is re-announced so
                    // bound controls re-read the flag.
                    RaisePropertyChanged(nameof(AllPanelsShowing));
                }
            }
        }

        /// <summary>
        /// Backs OnAppConfig. The command is created on first read and cached, so every binding
        /// gets the same instance; most other commands here are rebuilt on each read.
        /// </summary>
        private AsyncDelegateCommand<object> _onAppConfig;

        /// <summary>
        ///  Show the Application Options
        /// </summary>
        public AsyncDelegateCommand<object> OnAppConfig =>
            _onAppConfig ?? (_onAppConfig = (new AsyncDelegateCommand<object>(async _ =>
            {
                // The options view model is resolved on each execution. SetFacade runs before Show
                // so the dialog sees the project that is current when it opens.
                var vm = Injector.GetInstance<IApplicationOptionsViewModel>();
                vm.SetFacade(Facade);
                await vm.Show();
            })));

        /// <summary>
        /// Being async void, it returns to its caller at the first await, and no caller can await
        /// it or observe its exceptions.
        /// </summary>
        private static async void OnShowDeveloperOptions()
        {
            var vm = Injector.GetInstance<IDeveloperEntityViewModel>();
            await vm.Show();
        }

        /// <summary>
        /// Create a new project file
        /// </summary>
        public ICommand OnNewFile => new DelegateCommand(() => { new NewFileUserAction(Facade, true, false).Execute(null); });

        /// <summary>
        ///  Saves the project to the file it was last saved to
        /// </summary>
        private void OnFileSaveAction()
        {
            // This differs from OnFileSaveAs only in the second argument, which that command sets
            // to true.
            var saveAction = new SaveProjectFileUserAction(Facade, false);
            saveAction.Execute(null);
        }

        /// <summary>
        /// Save the current ScreenBoss state data to the file
        /// currently saved from
        /// </summary>
        public ICommand OnFileSave => new DelegateCommand(OnFileSaveAction);

        /// <summary>
        /// Like _onAppConfig, this caches the Save As command after the first read.
        /// </summary>
        private AsyncDelegateCommand _onFileSaveAs;

        /// <summary>
        /// Save the current ScreenBoss state data to a user-specified file
        /// </summary>
        public AsyncDelegateCommand OnFileSaveAs =>
            _onFileSaveAs ?? (_onFileSaveAs = (new AsyncDelegateCommand(async _ =>
            {
                // Execute is not awaited, and the lambda contains no await, so the command
                // completes as soon as Execute returns.
                var saveAction = new SaveProjectFileUserAction(Facade, true);
                saveAction.Execute(null);
            })));

        /// <summary>
        /// Show help on manipulating the graphics view
        /// </summary>
        public static AsyncDelegateCommand OnHowToManipulateView => new AsyncDelegateCommand(async _ =>
        {
            // The help dialog is constructed directly, not resolved through Injector.
            var graphicsHelpBox = new ManipulateGraphicsHelpViewModel();
            await graphicsHelpBox.Show();
        });

        /// <summary>
        ///     Show the about dialog
        /// </summary>
        public static AsyncDelegateCommand OnAboutApplication => new AsyncDelegateCommand(async _ =>
        {
            // The command is static, so it resolves the about view model through the static
            // Injector and never touches Facade.
            var aboutVM = Injector.GetInstance<IAboutViewModel>();
            await aboutVM.Show();
        });

        /// <summary>
        ///  Opens submit a request dialog.
        /// </summary>
        public static ICommand OnContactSupport => new DelegateCommand(() => Process.Start("https://www.support-portal.example/contactsupport.php"));

        /// <summary>
        /// Each read builds a new command, which shows a fresh release-notes view model when
        /// executed.
        /// </summary>
        public static AsyncDelegateCommand OnViewReleaseNotes => new AsyncDelegateCommand(async _ =>
        {
            var releaseNotesVM = new ReleaseNotesViewModel();
            await releaseNotesVM.Show();
        });

        /// <summary>
        /// Uses the ImportUserActionBase constructor without file paths; ImportFiles passes an
        /// explicit list instead. The import is awaited inside the command.
        /// </summary>
        public AsyncDelegateCommand OnImport => new AsyncDelegateCommand(async _ => { await new ImportUserActionBase(Facade).ExecuteAsync(); });

        public AsyncDelegateCommand OnExportToCAD => new AsyncDelegateCommand(async _ =>
        {
            // The same list instance is given to both steps, so whatever the selection step puts
            // in it is what the export step sees. The steps list keeps selection first and export
            // second.
            var exportItems = new List<PhysicalToy>();
            var selectItemsStep = new SelectCadExportItemsStep(exportItems, () => Strings.Select_Items_to_Export);
            var executeCadExportStep = new ExportToCadStep(exportItems);
            var steps = new List<IPromptStep> { selectItemsStep, executeCadExportStep };
            // The title is passed as a delegate rather than a string, so its text is read whenever
            // the workflow asks for it.
            var assignToIssuWorkflow = new PromptWorkflow(Facade, steps, () => Strings.Export_To_CAD_File);
            // BeginPrompt hands the workflow to the prompting manager. The command does not wait
            // for the steps to finish.
            Facade.PromptingManager.BeginPrompt(assignToIssuWorkflow);
        });

        public AsyncDelegateCommand OnExportCriteriaToText => new AsyncDelegateCommand(async _ =>
        {
            // A single-step workflow. The step gathers and exports the criteria itself.
            var assignToIssuWorkflow = new PromptWorkflow(Facade, new SelectExportCriteriaItemsStep(), () => Strings.ExportCriteriaToCSVFile);
            Facade.PromptingManager.BeginPrompt(assignToIssuWorkflow);
        });

        public AsyncDelegateCommand OnExportPointsToCsv => new AsyncDelegateCommand(async _ =>
        {
            // A single-step workflow for exporting points, started the same way as the criteria
            // export.
            var assignToIssuWorkflow = new PromptWorkflow(Facade, new SelectExportPointsItemsStep(), () => Strings.Export_Points_To_Csv);
            Facade.PromptingManager.BeginPrompt(assignToIssuWorkflow);
        });

        public ICommand OnLoadDefaultLayout => new DelegateCommand(() =>
        {
            // Resolved on each execution. Ctrl+5 on either the top row or the numpad also runs
            // this command.
            var wsMgr = Injector.GetInstance<IWorkspaceManager>();
            wsMgr.LoadDefaultLayout();
        });

        public ICommand OnLoadWorkspace => new DelegateCommand(() =>
        {
            var wsMgr = Injector.GetInstance<IWorkspaceManager>();

            // Make sure save folder exists
            var folder = wsMgr.WorkspacesDirectory;
            // Creating the folder first ensures the dialog's InitialDirectory points to an
            // existing location, even on a first run before any layout has been saved.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var openDlg = Injector.GetInstance<IOpenFileService>();

            // The filter follows the standard file-dialog "label|pattern" format, so only .inw
            // files are listed.
            openDlg.Filter = Strings.WorkspaceFiles + " (*.inw)|*.inw";
            openDlg.DefaultExt = ".inw";
            openDlg.InitialDirectory = folder;
            openDlg.RestoreDirectory = true;
            // The open dialog gets a parent window; the save dialog below sets no ParentWindow.
            openDlg.ParentWindow = GetWindow;

            var retVal = openDlg.ShowDialog();
            // ShowDialog returns a bool?. Only true loads a layout; false or null, as on cancel,
            // leave the layout unchanged.
            if (retVal == true)
            {
                wsMgr.LoadLayout(openDlg.FileName);
            }
        });

        public ICommand OnSaveWorkspace => new DelegateCommand(() =>
        {
            var wsMgr = Injector.GetInstance<IWorkspaceManager>();

            // Make sure save folder exists
            var folder = wsMgr.WorkspacesDirectory;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var saveDlg = Injector.GetInstance<ISaveFileService>();

            saveDlg.Filter = Strings.WorkspaceFiles + " (*.inw)|*.inw";
            saveDlg.DefaultExt = ".inw";
            saveDlg.InitialDirectory = folder;
            // If the chosen file already exists, the user is asked before it is replaced.
            saveDlg.OverwritePrompt = true;

            var retVal = saveDlg.ShowDialog();
            if (retVal == true)
            {
                // The layout is written only when the dialog returns true.
                wsMgr.SaveLayout(saveDlg.FileName);
            }
        });

        /// <summary>
        ///  Show and set focus to the criteria panel, toggle if it is the active panel
        /// </summary>
        public ICommand ToggleCriteriaShowing => new DelegateCommand(OnToggleCriteriaShowing);
        /// <summary>
        /// The panel counts as open when the Facade has a CriteriaPanelViewModel. With no Facade,
        /// the ?. yields null, so the panel is opened and the push action is skipped. Only the open
        /// branch runs the push action.
        /// </summary>
        private void OnToggleCriteriaShowing()
        {
            var wsMgr = Injector.GetInstance<IWorkspaceManager>();
            if (Facade?.CriteriaPanelViewModel != null)
            {
                wsMgr.ClosePanel(PaneType.CriteriaPanel);
            }
            else
            {
                wsMgr.OpenPanel(PaneType.CriteriaPanel);
                Facade?.UserActions.PushToCriteriaPanelUserAction.Execute(null);
            }
        }

        /// <summary>
        /// Show properties panel
        /// </summary>
        public ICommand TogglePropertiesShowing => new DelegateCommand(() =>
        {
            var wsMgr = Injector.GetInstance<IWorkspaceManager>();
            // Same open/close test as the criteria toggle. A null Facade always leads to opening
            // the PropertyMap pane.
            if (Facade?.PropertyPanelViewModel != null)
            {
                wsMgr.ClosePanel(PaneType.PropertyMap);
            }
            else
            {
                wsMgr.OpenPanel(PaneType.PropertyMap);
            }
        });

        /// <summary>
        /// Show Play List
        /// </summary>
        public ICommand TogglePlaylistShowing => new DelegateCommand(() =>
        {
            var wsMgr = Injector.GetInstance<IWorkspaceManager>();
            // A non-null PlayListViewModel means the PlayList pane is closed on this press;
            // otherwise it is opened.
            if (Facade?.PlayListViewModel != null)
            {
                wsMgr.ClosePanel(PaneType.PlayList);
            }
            else
            {
                wsMgr.OpenPanel(PaneType.PlayList);
            }
        });

        /// <summary>
        /// Show Solution Explorer
        /// </summary>
        public ICommand ToggleTreeShowing => new DelegateCommand(() =>
        {
            var wsMgr = Injector.GetInstance<IWorkspaceManager>();
            // The tree toggle maps to the InspectPlan pane type. The open/close test uses the
            // Facade's TreeViewModel.
            if (Facade?.TreeViewModel != null)
            {
                wsMgr.ClosePanel(PaneType.InspectPlan);
            }
            else
            {
                wsMgr.OpenPanel(PaneType.InspectPlan);
            }
        });

        /// <summary>
        /// Nothing is stored here. The getter asks the drawing manager on every read, and the
        /// setter always raises the change, even when the value is unchanged.
        /// </summary>
        public bool DrawingEditorShowing
        {
            get => Injector.GetInstance<IDrawingManager>().IsDrawingEditorOpen();
            set
            {
                if (value)
                    Injector.GetInstance<IDrawingManager>().ShowEditor();
                else
                    Injector.GetInstance<IDrawingManager>().CloseEditor();
                RaisePropertyChanged(nameof(DrawingEditorShowing));
            }
        }

        /// <summary>
        /// Recomputed on every read. The PaneVisibilityChangedEvent subscription tells bindings
        /// when to read it again.
        /// </summary>
        public bool ScriptOutputShowing => Injector.GetInstance<IWorkspaceManager>().IsPaneVisible(PaneType.ScriptRunning);

        /// <summary>
        /// Read from the workspace manager on every get. Window-state change events raise its
        /// notification.
        /// </summary>
        public bool ScriptEditorShowing => Injector.GetInstance<IWorkspaceManager>().ScriptEditorShowing;

        public ICommand ToggleScriptEditorShowing => new DelegateCommand(() =>
        {
            var workspaceManager = Injector.GetInstance<IWorkspaceManager>();

            // Toggle Script Editor Panel
            if (workspaceManager.ScriptEditorShowing)
            {
                // The script editor is closed through the script runner's ForceClose, not through
                // the workspace manager. Opening it goes through the workspace manager.
                Injector.GetInstance<IScriptRunner>().ForceClose();
            }
            else
            {
                workspaceManager.ShowScriptEditor();
            }
        });

        public ICommand ToggleScriptOutputShowing => new DelegateCommand(() =>
        {
            var workspaceManager = Injector.GetInstance<IWorkspaceManager>();

            // Toggle Script Output Panel
            if (workspaceManager.IsPaneVisible(PaneType.ScriptRunning))
            {
                // Open and close go through the workspace manager by pane type. The
                // pane-visibility event then refreshes ScriptOutputShowing.
                workspaceManager.ClosePanel(PaneType.ScriptRunning);
            }
            else
            {
                workspaceManager.OpenPanel(PaneType.ScriptRunning);
            }
        });

        /// <summary>
        /// Is all panel visible true/false
        /// </summary>
        public bool AllPanelsShowing
        {
            // Returns the stored flag directly. The setter's two branches amount to storing value,
            // and the notification is raised even when the value did not change.
            get => _hideAllVisiblePanes;
            set
            {
                if (!value)
                {
                    _hideAllVisiblePanes = false;
                }
                else
                {
                    _hideAllVisiblePanes = true;
                }
                RaisePropertyChanged(nameof(AllPanelsShowing));
            }
        }

        private bool _hideAllVisiblePanes;

        /// <summary>
        /// Close the application
        /// </summary>
        public static ICommand OnAppClose => new DelegateCommand(ExecuteOnAppClose);

        /// <summary>
        /// Being async void, the command returns at the first await. Whatever handles
        /// RequestApplicationClose decides whether the application actually closes.
        /// </summary>
        private static async void ExecuteOnAppClose()
        {
            await Notifier.FireAppEvent(AppProjectEvent.RequestApplicationClose);
        }

        /// <summary>
        /// All five tokens are assigned in the constructor, so each is non-null here. They are
        /// disposed before the base cleanup runs.
        /// </summary>
        protected override void OnDispose()
        {
            _facadeWillDieToken.Dispose();
            _projectSavedEventToken.Dispose();
            _windowStateChangedEventToken.Dispose();
            _paneVisibilityChangedEventToken.Dispose();
            _connectEventToken.Dispose();

            base.OnDispose();
        }

        /// <summary>
        /// Global Settings
        /// </summary>
        public static ApplicationRuntimeState RuntimeState => ApplicationRuntimeState.Instance;

        /// <summary>
        /// With rebuild set, the project is opened through OpenAndRebuildFileUserAction; otherwise
        /// through OpenFileUserAction. A null filePath is passed through unchanged to either
        /// action.
        /// </summary>
        public Task PromptToLoadProject(string filePath = null, bool rebuild = false)
        {
            if (rebuild)
                return new OpenAndRebuildFileUserAction(Facade, filePath).ExecuteAsync();

            return new OpenFileUserAction(Facade, filePath).ExecuteAsync();
        }

        /// <summary>
        /// Loads through FacadelessRunner, so neither this instance's Facade nor a user action is
        /// involved.
        /// </summary>
        public Task ForceLoadProject(string filePath, bool rebuild = false)
        {
            return FacadelessRunner.RunOpenFile(filePath, rebuild);
        }

        public async Task ImportFiles(IEnumerable<string> filePaths)
        {
            // While _importStatusVms has any entry, the call returns at once without importing the
            // given files.
            if (_importStatusVms.Any())
                return;

            await new ImportUserActionBase(Facade, filePaths).ExecuteAsync();
        }
    }
}
