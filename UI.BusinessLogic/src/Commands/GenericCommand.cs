/*
 * Turns plain delegates into a command: OnDo, OnUndo and OnRedo supply the actual work, while
 * description, progress and cancel settings come from a nested command when one exists, falling
 * back to the base class otherwise. DoCommand runs another command through the base class's
 * DoNestedCommand and then requests a dirt sweep. The class is exported for composition as
 * IGenericCommand.
 */
using System;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    [Export(typeof(IGenericCommand))]
    public class GenericCommand : NestedCommandBase, IGenericCommand
    {
        private ICommandBase _wrappedCommand = null;
        private string _descriptionOverride = null;


        public GenericCommand(IFacade facade) : base(facade)
        {
        }

        /// <summary>
        /// The composition container uses this parameterless constructor, so an instance created
        /// that way starts with a null facade.
        /// </summary>
        [ImportingConstructor]
        public GenericCommand() : base(null)
        { }

        public async Task<TType> DoCommand<TType>(TType cmd) where TType : ICommandBase
        {
            var result = await DoNestedCommand(cmd);
            RequestDirtSweep();
            return result;
        }

        private ICommandBase GetNestedCommand()
        {
            // A wrapped command takes precedence, then the first nested command; the result is
            // null when neither exists, and each property below then uses its base value.
            return _wrappedCommand ?? _nestedCommands.FirstOrDefault();
        }

        /// <summary>
        /// The nested command's delay is used when there is one (every ICommandBase is an IStatusMessage).
        /// </summary>
        public override int? ProgressIndicatorDelay => GetNestedCommand() != null ?
            GetNestedCommand().ProgressIndicatorDelay :
            base.ProgressIndicatorDelay;

        public override IUpdateProgress ProgressUpdater => GetNestedCommand()?.ProgressUpdater ?? base.ProgressUpdater;
        public override string ProgressHeader => ((IStatusMessage)GetNestedCommand())?.ProgressHeader ?? base.ProgressHeader;
        public override string ProgressMessage => ((IStatusMessage)GetNestedCommand())?.ProgressMessage ?? base.ProgressMessage;
        public override bool BlockDuringExecution => ((IStatusMessage)GetNestedCommand())?.BlockDuringExecution ?? base.BlockDuringExecution;
        public override string IconResource => GetNestedCommand()?.IconResource ?? base.IconResource;

        public override async Task Undo()
        {
            // With no OnUndo delegate, undo does nothing, and Undoable also reports false.
            var task = OnUndo?.Invoke();
            if (task != null)
            {
                await task;
            }
        }

        public override async Task Do()
        {
            // A command already marked done is not run a second time.
            if (AlreadyDone)
            {
                return;
            }
            var task = OnDo?.Invoke();
            if (task != null)
            {
                await task;
            }
        }

        public override async Task Redo()
        {
            // Without an OnRedo delegate, redo simply repeats OnDo.
            if (OnRedo == null)
            {
                var task = OnDo?.Invoke();
                if (task != null)
                {
                    await task;
                }
            }
            else
            {
                var task = OnRedo?.Invoke();
                if (task != null)
                {
                    await task;
                }
            }
        }


        public override string Description
        {
            // An explicitly set description wins, then the nested command's description, then the
            // fixed text.
            get => _descriptionOverride ?? GetNestedCommand()?.Description ?? "Generic Command";
            set => _descriptionOverride = value;
        }

        public Func<Task> OnDo { get; set; }

        public Func<Task> OnUndo { get; set; }

        public Func<Task> OnRedo { get; set; }

        public Action OnDisposal { get; set; }

        /// <summary>
        /// Unlike the other status properties, this one does not fall back to the base class: with
        /// no nested command it is always false.
        /// </summary>
        public override bool IsCancelable => ((IStatusMessage)GetNestedCommand())?.IsCancelable ?? false;

        protected override bool Undoable => OnUndo != null;

        protected override void OnDispose()
        {
            // Base disposal runs first, and the OnDisposal callback runs after it.
            base.OnDispose();
            OnDisposal?.Invoke();
        }
    }
}
