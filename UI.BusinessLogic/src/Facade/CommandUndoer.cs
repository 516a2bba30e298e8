/*
 * Keeps the undo history as an observable collection and offers commands that undo the latest
 * entry, undo down to a chosen entry, or clear the history after a confirmation dialog. Undo
 * entries go to the processing delegate given at construction. UndoCommands can also pull specific
 * commands out of any position in the history. The undo commands ask UiFunneler to start an
 * operation before touching the stack. RaiseChanges re-raises CanUndo and MenuName after each
 * change, including changes to the facade's AllowUndoRedo, and AddUndo also raises the facade's
 * DocumentChangeCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Logging;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Interfaces.Data;
using Semaphore = System.Threading.SemaphoreSlim;

namespace UI.BusinessLogic.Facade
{
    internal class CommandUndoer : ViewModelBase, ICommandUndoer
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CommandUndoer");
        private readonly Func<UndoRedoStackItem, Task> _processInQueue;
        private ICommand _clearAll;
        private AsyncDelegateCommand _undoLast;
        private IAsyncCommand<object> _undoCmd;
        private IDisposable _facadeAllowUndoRedoToken;
        private bool _autoUpdate;

        /// <summary>
        /// These are starting values; AutoUpdate later sets
        /// ShutOffCollectionChangedEventsOnUiThread to the opposite of its own value.
        /// </summary>
        private readonly SafeObservableCollection<UndoRedoStackItem> _undos =
            new SafeObservableCollection<UndoRedoStackItem>
            {
                NeverOnUiThread = false,
                ShutOffCollectionChangedEventsOnUiThread = true
            };
        public bool AffectsDocumentCount { get; set; } = true;

        public CommandUndoer(Func<UndoRedoStackItem, Task> processInQueue) : base(false, false, false, false, null)
        {
            _processInQueue = processInQueue;
            // MenuName contains a localized prefix, so it is re-raised whenever the culture
            // changes.
            ObserveCultureChanged(() => RaisePropertyChanged(nameof(MenuName)));
        }
        
        public ICommandRedoer Redoer { get; set; }

        /// <summary>
        /// With an empty history the description is null and the label is only the prefix.
        /// </summary>
        public string MenuName => Strings.Undo_ + Undos.FirstOrDefault()?.Command?.Description;

        public IAsyncCommand UndoLast => _undoLast ?? (_undoLast = new AsyncDelegateCommand(async _ =>
                                             {
                                                 logger.Debug("BEGIN UndoLast.Execute()");
                                                 var (processCommand, whenDone) = UiFunneler.StartOperation();
                                                 if (!processCommand)
                                                 {
                                                     return;
                                                 }

                                                 // Raised once the operation has started; because
                                                 // CanUndo checks InOperation, both undo commands are
                                                 // disabled while this one runs.
                                                 RaiseChanges();

                                                 try
                                                 {
                                                     UndoRedoStackItem item = null;

                                                     if (!_undos.Any())
                                                     {
                                                         return;
                                                     }

                                                     // Only the entry popped here is undone. If the
                                                     // history is empty, the command still reaches the
                                                     // finally block and calls whenDone.
                                                     item = _undos.Pop();
                                                     logger.Debug($"BEGIN Undo of '{item.Command.Description}'");
                                                     await _processInQueue.Invoke(item);
                                                 }
                                                 finally
                                                 {
                                                     whenDone();
                                                     RaiseChanges();
                                                     logger.Debug("END UndoLast.Execute()");
                                                 }
                                             },
                                             _ => CanUndo));

        /// <summary>
        /// This method raises its notifications inline. AddUndo, UndoCommands and Clear defer it
        /// through UiFunneler.OnComplete, while the undo commands call it directly.
        /// </summary>
        public void RaiseChanges()
        {
            _undoLast.RaiseCanExecuteChangedOnUi();
            _undoCmd?.RaiseCanExecuteChangedOnUi();
            RaisePropertyChanged(nameof(CanUndo));
            RaisePropertyChanged(nameof(MenuName));
        }

        public ICommand ClearAll => _clearAll ?? (_clearAll = new DelegateCommand(() =>
                                         {
                                             // The dialog's default and cancel buttons are both
                                             // Cancel, so only an explicit Yes clears the history.
                                             var result = Injector.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(new GarsaliaMessageBox
                                             {
                                                 Title = Strings.Confirm_Deletion,
                                                 Header = Strings.Clear_undo_history_,
                                                 Message =
                                                     Strings.Are_you_sure_you_d_like_to_clear_your_undo_history__This_operation_is_not_undoable_,
                                                 Type = Interfaces.Dialogs.DialogIcon.Question,
                                                 RightButton = Interfaces.Dialogs.DialogButton.Cancel,
                                                 RightButtonShortcut = 'C',
                                                 MiddleButton = Interfaces.Dialogs.DialogButton.Yes,
                                                 MiddleButtonShortcut = 'o',
                                                 DefaultButton = Interfaces.Dialogs.DialogButton.Cancel,
                                                 CancelButton = Interfaces.Dialogs.DialogButton.Cancel
                                             });
                                             if (result != Interfaces.Dialogs.DialogButton.Yes)
                                             {
                                                 return;
                                             }

                                             // Each entry is disposed here first, because Clear
                                             // itself only drops the references.
                                             _undos.ForEach(u => u.Dispose());
                                             Clear();
                                         },
                                     () => CanUndo));

        public bool TrackChanges
        {
            // Reads and writes the shared application settings profile instead of a field, so all
            // readers see the same value.
            get => OverwriteSettingsProfile<ApplicationSettings>.Instance.TrackChanges;
            set => OverwriteSettingsProfile<ApplicationSettings>.Instance.TrackChanges = value;
        }

        public IAsyncCommand<object> Undo => _undoCmd ?? (_undoCmd =
            new AsyncDelegateCommand<object>(
                        async item =>
                        {
                            var (processCommand, whenDone) = UiFunneler.StartOperation();
                            // The early return for an ungranted operation happens before the try
                            // block, so whenDone is not called on that path.
                            if (!processCommand)
                            {
                                return;
                            }

                            RaiseChanges();

                            try
                            {
                                if (item == null || !_undos.Contains(item))
                                {
                                    return;
                                }

                                UndoRedoStackItem current;
                                do
                                {
                                    // Pops and undoes one entry at a time, awaiting each, until
                                    // the chosen entry is undone or the history runs out. With C,
                                    // B, A from the top and item B, C is undone, then B.
                                    current = _undos.Pop();
                                    await _processInQueue.Invoke(current);
                                } while (current != item && _undos.Any());
                            }
                            finally
                            {
                                whenDone();
                                RaiseChanges();
                            }
                        },
                        _ => CanUndo));
            
        public bool CanUndo
        {
            get
            {
                // A disposed undoer is only logged here; the getter still evaluates all three
                // conditions.
                if (_disposed)
                {
                    logger.Error("Disposed!!");
                }
                // Logs the three conditions every time the getter is read.
                logger.Debug($"AllowUndoRedo: {Facade?.AllowUndoRedo ?? true}; !InOperation: {!UiFunneler.InOperation}; Any: {_undos.Any()}");
                // A null facade counts as allowing undo/redo.
                return (Facade?.AllowUndoRedo ?? true) && !UiFunneler.InOperation && _undos.Any();
            }
        }

        public override IFacade Facade
        {
            get => base.Facade;
            set
            {
                if (Facade == value)
                {
                    return;
                }

                // The old facade's subscription is disposed first, so only the newly assigned
                // facade's AllowUndoRedo changes refresh the command states.
                _facadeAllowUndoRedoToken?.Dispose();

                base.Facade = value;

                if (value != null)
                {
                    _facadeAllowUndoRedoToken = value.ObservePropertyChanged().Where(args => args.EventArgs.PropertyName == nameof(IFacade.AllowUndoRedo)).Subscribe(args => RaiseChanges());
                }

            }
        }

        
        public void AddUndo(ICommandBase cmd)
        {
            // After disposal, new commands are dropped silently and nothing is pushed onto the
            // cleared history.
            if (_disposed)
            {
                return;
            }
            logger.Debug("BEGIN AddUndo");
            _undos.Push(new UndoRedoStackItem(true, cmd));
            if (AffectsDocumentCount)
            {
                // When document changes are counted, each recorded command raises the facade's
                // DocumentChangeCount by one and the redoer's AddRedo lowers it by one. A command
                // recorded once on each side leaves the count where it started.
                cmd.Facade.DocumentChangeCount++;
            }
            UiFunneler.OnComplete(
                () =>
                {
                    RaiseChanges();
                    logger.Debug("END AddUndo");
                });
        }

        public async Task UndoCommands(IEnumerable<ICommandBase> cmds)
        {
            if (cmds != null)
            {
                // The query is lazy, so each lookup runs against the history as it stands after
                // the previous removal. First throws InvalidOperationException when a command has
                // no entry, which ends the loop after the earlier commands have already been
                // undone.
                foreach (var cmd in from c in cmds where c != null
                                      let item = _undos.First(u => u.Command == c)
                                      select item)
                {
                    // Removes the entry wherever it sits instead of popping, so the entries above
                    // it stay in place.
                    _undos.Remove(cmd);
                    await _processInQueue.Invoke(cmd);
                }
                // Command states are refreshed once, after all the commands, and only when cmds is
                // not null.
                UiFunneler.OnComplete(RaiseChanges);
            }
        }

        public void Clear()
        {
            _undos.Clear();
            // After the entries are dropped, the method runs a forced, blocking full collection
            // with a one-time large-object-heap compaction and waits for finalizers, so memory
            // held only by the history is collected during this call.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
            GC.WaitForPendingFinalizers();
            // MenuName is raised immediately, while the full refresh is deferred through
            // OnComplete.
            RaisePropertyChanged(nameof(MenuName));
            UiFunneler.OnComplete(RaiseChanges);
        }

        public IList<UndoRedoStackItem> Undos => _undos;

        public bool AutoUpdate
        {
            get => _autoUpdate;
            set
            {
                if (value == _autoUpdate)
                {
                    return;
                }
                _autoUpdate = value;
                RaisePropertyChanged(nameof(AutoUpdate));
                // Collection-changed events on the UI thread are shut off whenever AutoUpdate is
                // false.
                _undos.ShutOffCollectionChangedEventsOnUiThread = !value;
            }
        }

        protected override void OnDispose()
        {
            _facadeAllowUndoRedoToken?.Dispose();
            lock (this)
            {
                foreach (var item in _undos)
                {
                    item.Dispose();
                }

                _undos.Clear();
            }

            Redoer = null;
            base.OnDispose();
        }

    }
}
