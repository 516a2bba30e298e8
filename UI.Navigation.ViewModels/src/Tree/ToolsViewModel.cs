/*
 * Pane view model that tracks which selection tool is active and announces tool changes on the
 * event aggregator. SelectMode is the single switch: its setter runs the leave step of the old
 * mode, then the enter step of the new mode, then stores the value and notifies. Keyboard
 * shortcuts for choosing tools and for ending a lasso are pushed onto and removed from
 * ApplicationShortcuts. Poly-select events arriving through the aggregator control how long the
 * lasso shortcut lives. Subscriptions taken in the constructor are released in OnDispose.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using static UI.BusinessLogic.KeyboardShortcuts;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;
using UI.Settings;
using UI.Settings.Base;
using UI.Injection;
using ICommand = System.Windows.Input.ICommand;

namespace UI.Navigation.ViewModels.Tree
{
    public class ToolsViewModel : PaneViewModelBase, IToolsViewModel
    {
        /// <summary>
        /// The Return-key shortcut that ends a lasso; it is null whenever no lasso point has been
        /// added since the last completion or cancel.
        /// </summary>
        private KeyboardShortcut _cancelLassoSelectKeyboardShortcut;
        private SelectionToolMode _selectMode;
        public ToolsViewModel(IFacade facade) : base(facade)
        {
            // The selection tool has no enter step, so this either only sets the field and raises
            // a change notification, or does nothing if the field already holds that value.
            SelectMode = SelectionToolMode.SelectionTool;

            // Key A switches to the selection tool and key D7 switches to the poly lasso tool.
            _shortCuts.Add(new KeyboardShortcut(() => SelectMode = SelectionToolMode.SelectionTool, Key.A));
            _shortCuts.Add(new KeyboardShortcut(() => SelectMode = SelectionToolMode.PolyLassoTool, Key.D7));

            // Shortcuts are registered with the application only outside unit tests, and OnDispose
            // applies the same check when removing them.
            if (!Globals.InUnitTest)
            {
                foreach (var shortCut in _shortCuts)
                    ApplicationShortcuts.Push(shortCut);
            }

            // Lasso point-added, lasso-completed and lasso-cancel events all arrive through the
            // aggregator; the completed and cancel events both end in PolySelectCompleted.
            _polySelectPointAddedToken = Aggregator.GetEvent<PolySelectPointAdded>().Subscribe(_ => PolySelectPointAdded());
            _polySelectCompletedToken = Aggregator.GetEvent<PolySelectCompleted>().Subscribe(_ => PolySelectCompleted());
            _polySelectModeCancelToken = Aggregator.GetEvent<PolySelectModeCancel>().Subscribe(_ => CancelPolyMode());

            _didGenerateFacadeEventToken = Notifier.RegisterAppEvent(AppProjectEvent.DidGenerateFacade, OnDidGenerateFacadeEvent);
        }
        
        /// <summary>
        /// Releases the three event subscriptions and the app event registration, then removes the
        /// tool shortcuts, before base disposal.
        /// </summary>
        protected override void OnDispose()
        {
            _polySelectPointAddedToken.Dispose();
            _polySelectCompletedToken.Dispose();
            _polySelectModeCancelToken.Dispose();

            _didGenerateFacadeEventToken.Dispose();

            if (!Globals.InUnitTest)
            {
                foreach (var shortCut in _shortCuts)
                    ApplicationShortcuts.Remove(shortCut);
            }

            base.OnDispose();
        }

        /// <summary>
        /// A newly generated Facade resets the tool to plain selection, which also runs the leave
        /// step of whichever mode was active.
        /// </summary>
        public async Task OnDidGenerateFacadeEvent(object param)
        {
            SelectMode = SelectionToolMode.SelectionTool;
        }

        private PromptToggleButtonValue _deleteCloudSelection;
        public PromptToggleButtonValue DeleteCloudSelection
        {
            get
            {
                if (_deleteCloudSelection == null)
                {
                    _deleteCloudSelection = new PromptToggleButtonValue(
                        () => Facade?.PromptingManager,
                        () => Strings.DeleteCloudPoints,
                        () => Strings.DeleteCloudPoints,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left
                        );

                    _deleteCloudSelection.Workflow = () =>
                    {
                        // A new empty selection set is created for each workflow, so points chosen
                        // in one delete session do not carry over into the next.
                        var selections = new HashSet<CloudPointSelection>();

                        return new PromptWorkflow(Facade, new DeleteCloudPointsStep(() => Strings.Delete_Cloud_Points_Prompt_Text, selections), () => Strings.DeleteCloudPoints);
                    };
                }

                return _deleteCloudSelection;
            }
        }

        public ICommand OnToggleAdvancedPromptingMode
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // Selectable items are revalidated first, and then the application
                        // settings profile is saved.
                        Facade.PromptingManager.RevalidateSelectableItems();

                        OverwriteSettingsProfile<ApplicationSettings>.Save();
                    }
                    );
            }
        }

        public ICommand OnSelectTranslate
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        SelectMode = SelectionToolMode.TranslateTool;
                    }
                    );
            }
        }

        public ICommand OnSelectRotate
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        SelectMode = SelectionToolMode.RotateTool;
                    }
                    );
            }
        }

        public ICommand OnSelectPoly
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        SelectMode = SelectionToolMode.PolyLassoTool;
                    }
                    );
            }
        }

        public ICommand OnSelectSingle
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        SelectMode = SelectionToolMode.SelectionTool;
                    }
                    );
            }
        }

        public ApplicationSettings State { get; } = OverwriteSettingsProfile<ApplicationSettings>.Instance;
        public ApplicationRuntimeState RunState { get; } = ApplicationRuntimeState.Instance;
       
        /// <summary>
        /// Starts as true; its setter raises a notification only when the value actually changes.
        /// </summary>
        private bool _canPolySelect = true;

        private readonly List<KeyboardShortcut> _shortCuts = new List<KeyboardShortcut>();
        private readonly IDisposable _polySelectPointAddedToken;
        private readonly IDisposable _polySelectCompletedToken;
        private readonly IDisposable _polySelectModeCancelToken;
        private readonly IDisposable _didGenerateFacadeEventToken;

        /// <summary>
        /// Example: moving from PolyLassoTool to TranslateTool removes the lasso Return shortcut,
        /// publishes PolySelectMode false, then publishes TranslateSelectMode true, and only after
        /// that stores the value and raises the change. SelectionTool has no leave or enter step,
        /// and setting the current value does nothing.
        /// </summary>
        public SelectionToolMode SelectMode
        {
            get => _selectMode;
            set
            {
                if (_selectMode == value)
                    return;

                if (_selectMode == SelectionToolMode.PolyLassoTool)
                    LeavePolySelect();
                else if (_selectMode == SelectionToolMode.TranslateTool)
                    LeaveTranslateSelect();
                else if (_selectMode == SelectionToolMode.RotateTool)
                    LeaveRotateSelect();

                if (value == SelectionToolMode.PolyLassoTool)
                    EnterPolySelect();
                else if (value == SelectionToolMode.TranslateTool)
                    EnterTranslateSelect();
                else if (value == SelectionToolMode.RotateTool)
                    EnterRotateSelect();

                _selectMode = value;
                RaisePropertyChanged(nameof(SelectMode));
            }
        }

        public bool CanPolySelect
        {
            get => _canPolySelect;
            set
            {
                if (value != _canPolySelect)
                {
                    _canPolySelect = value;
                    RaisePropertyChanged(nameof(CanPolySelect));
                }
            }
        }

        /// <summary>
        /// Unlike CanPolySelect, these two properties raise no change notification when set.
        /// </summary>
        public bool CanTranslateSelect { get; set; } = true;
        public bool CanRotateSelect { get; set; } = true;		

        private void EnterPolySelect()
        {
            Aggregator.GetEvent<PolySelectMode>().Publish(true);
        }
        /// <summary>
        /// Drops the lasso cancel shortcut before announcing that poly-select mode is off.
        /// </summary>
        private void LeavePolySelect()
        {
            PolySelectCompleted();
            Aggregator.GetEvent<PolySelectMode>().Publish(false);
        }

        /// <summary>
        /// Cancelling only removes the Return shortcut; SelectMode stays on the poly lasso tool.
        /// </summary>
        private void CancelPolyMode()
        {
            PolySelectCompleted();
        }
        private void PolySelectPointAdded()
        {
            // The null check means the shortcut is pushed once per lasso, on its first point.
            // Pressing Return publishes PolySelectModeCancel, which this class handles in
            // CancelPolyMode, removing the shortcut again.
            if (_cancelLassoSelectKeyboardShortcut == null)
            {
                _cancelLassoSelectKeyboardShortcut = new KeyboardShortcut(() => Aggregator.GetEvent<PolySelectModeCancel>().Publish(null), Key.Return);
                ApplicationShortcuts.Push(_cancelLassoSelectKeyboardShortcut);
            }
        }
        private void PolySelectCompleted()
        {
            if (_cancelLassoSelectKeyboardShortcut != null)
            {
                ApplicationShortcuts.Remove(_cancelLassoSelectKeyboardShortcut);
                _cancelLassoSelectKeyboardShortcut = null;
            }
        }

        private void EnterTranslateSelect()
        {
            Aggregator.GetEvent<TranslateSelectMode>().Publish(true);
        }

        private void LeaveTranslateSelect()
        {
            TranslateSelectCompleted();
            Aggregator.GetEvent<TranslateSelectMode>().Publish(false);
        }

        /// <summary>
        /// Does nothing; it keeps the translate leave path shaped like the lasso one.
        /// </summary>
        private void TranslateSelectCompleted()
        {
            // Silence.
        }

        private void EnterRotateSelect()
        {
            Aggregator.GetEvent<RotateSelectMode>().Publish(true);
        }

        private void LeaveRotateSelect()
        {
            RotateSelectCompleted();
            Aggregator.GetEvent<RotateSelectMode>().Publish(false);
        }

        private void RotateSelectCompleted()
        {
            // Silence.
        }
    }
}
