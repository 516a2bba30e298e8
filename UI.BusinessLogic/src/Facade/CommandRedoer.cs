/*
 * Keeps a stack of redoable entries and offers two async commands that pop entries and pass each
 * one to a queue-processing delegate given at construction. Both commands ask UiFunneler to start
 * an operation and do nothing if it is refused; otherwise they release the operation in a finally
 * block. CanRedo is true only when the facade's AllowUndoRedo flag allows it, no operation is in
 * progress and an entry remains. RaiseChanges re-evaluates CanRedo and MenuName after every change
 * to the stack and whenever the facade's AllowUndoRedo changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Facade
{
    internal class CommandRedoer : ViewModelBase, ICommandRedoer
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CommandRedoer");
        /// <summary>
        /// Queues one entry for processing and returns a task that completes once that entry has
        /// been processed, so the redo commands finish each entry before popping the next.
        /// </summary>
        private readonly Func<UndoRedoStackItem, Task> _processInQueue;

        /// <summary>
        /// Backing stack; Redos wraps it as a read-only view, so callers see every push and pop but
        /// cannot change the stack themselves.
        /// </summary>
        private readonly GarsaliaThreadSafeList<UndoRedoStackItem> _redos =
            new GarsaliaThreadSafeList<UndoRedoStackItem>();

        private AsyncDelegateCommand _redoLast;
        private IAsyncCommand<UndoRedoStackItem> _redoCmd;
        private IDisposable _facadeObserver;
        public bool AffectsDocumentCount { get; set; } = true;

        public CommandRedoer(Func<UndoRedoStackItem, Task> processInQueue) : base(false, false, false, false, null)
        {
            _processInQueue = processInQueue;
            Redos = new ReadOnlyCollection<UndoRedoStackItem>(_redos);
        }

        public ICommandUndoer Undoer { get; set; }

        /// <summary>
        /// Label for the redo menu item: the localized prefix followed by the description of the
        /// first entry in Redos. With an empty stack the description is null and only the prefix
        /// remains.
        /// </summary>
        public string MenuName => Strings.Redo_ + Redos.FirstOrDefault()?.Command?.Description;

        public IAsyncCommand RedoLast =>
            _redoLast ?? (_redoLast = new AsyncDelegateCommand(async _ =>
            {
                // If the funneler refuses a new operation, the command returns without touching
                // the stack. Otherwise the finally block calls whenDone once, on every path.
                var (processCommand, whenDone) = UiFunneler.StartOperation();
                if (!processCommand)
                {
                    return;
                }

                // Refreshed right away because CanRedo checks InOperation, so both redo commands
                // show as disabled while this operation runs.
                _redoLast.RaiseCanExecuteChangedOnUi();
                _redoCmd?.RaiseCanExecuteChangedOnUi();

                try
                {
                    logger.Debug("BEGIN RedoLast.Execute()");
                    UndoRedoStackItem item = null;

                    if (!_redos.Any())
                    {
                        return;
                    }

                    item = _redos.Pop();
                    // Awaiting the processing task holds the operation open, and delays whenDone,
                    // until this entry has been handled.
                    await _processInQueue.Invoke(item);
                }
                finally
                {
                    whenDone();
                    RaiseChanges();
                    logger.Debug("END RedoLast.Execute()");
                }
            }, _ => CanRedo));

        /// <summary>
        /// Redoes every entry from the top of the stack down to and including item, in order. If
        /// item is not on the stack, nothing is redone.
        /// </summary>
        public IAsyncCommand<UndoRedoStackItem> Redo =>
            _redoCmd ??
            (_redoCmd = new AsyncDelegateCommand<UndoRedoStackItem>(async item =>
            {
                logger.Debug("Begin Redo.Execute()");
                var (processCommand, whenDone) = UiFunneler.StartOperation();
                if (!processCommand)
                {
                    return;
                }

                RaiseChanges();

                try
                {
                    // A null item or an item not on the stack does nothing; whenDone in finally still
                    // releases the operation.
                    if (item == null || !_redos.Contains(item))
                    {
                        return;
                    }

                    UndoRedoStackItem current;
                    do
                    {
                        // Pops and processes one entry at a time, awaiting each. With A, B, C from
                        // the top and item B, A is redone, then B, and C stays on the stack.
                        current = _redos.Pop();
                        await _processInQueue.Invoke(current);
                    } while (current != item);
                }
                finally
                {
                    whenDone();
                    RaiseChanges();
                    logger.Debug("END Redo.Execute()");
                }
            }));

        public void RaiseChanges()
        {
            // The refresh is scheduled through UiFunneler.OnComplete rather than raised inline.
            UiFunneler.OnComplete(() =>
            {
                _redoLast.RaiseCanExecuteChangedOnUi();
                _redoCmd?.RaiseCanExecuteChangedOnUi();
                RaisePropertyChanged(nameof(CanRedo));
                RaisePropertyChanged(nameof(MenuName));
                logger.Debug("Raised Redo changes");
            });
        }

        /// <summary>
        /// A null facade counts as allowing undo/redo, so without a facade only the operation flag
        /// and the stack decide.
        /// </summary>
        public bool CanRedo => (Facade?.AllowUndoRedo ?? true) && !UiFunneler.InOperation && _redos.Any();

        public override IFacade Facade
        {
            get => base.Facade;
            set
            {
                // Assigning the same facade again returns early and keeps the existing
                // subscription.
                if (Facade == value)
                {
                    return;
                }

                base.Facade = value;

                // The old subscription is disposed before a new one is made, so only the current
                // facade's AllowUndoRedo changes trigger RaiseChanges.
                _facadeObserver?.Dispose();

                if (value != null)
                {
                    _facadeObserver = value.ObservePropertyChanged()
                        .Where(args => args.EventArgs.PropertyName == nameof(IFacade.AllowUndoRedo))
                        .Subscribe(args => RaiseChanges());
                }
            }
        }

        public void AddRedo(ICommandBase cmd)
        {
            // When document changes are counted, each recorded redo lowers the facade's
            // DocumentChangeCount by one; this mirrors the increment in the undoer's AddUndo.
            _redos.Push(new UndoRedoStackItem(false, cmd));
            if (AffectsDocumentCount)
            {
                cmd.Facade.DocumentChangeCount--;
            }

            RaiseChanges();
        }


        public void Clear()
        {
            _redos.Clear();
            RaiseChanges();
        }

        public ReadOnlyCollection<UndoRedoStackItem> Redos { get; }


        /// <summary>
        /// Disposes the command of every remaining entry before clearing the stack, then drops the
        /// link to the undoer.
        /// </summary>
        protected override void OnDispose()
        {
            _facadeObserver?.Dispose();
            foreach (var i in _redos)
            {
                i.Command.Dispose();
            }

            _redos.Clear();
            Undoer = null;
            base.OnDispose();
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // MenuName contains a localized prefix, so a culture change has to re-raise it.
            RaisePropertyChanged(nameof(MenuName));
        }
    }
}
