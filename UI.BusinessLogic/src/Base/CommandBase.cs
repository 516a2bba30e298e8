using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.GraphicsPanes;
using GARSALIA.Fitting;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Base
{
    /// <seealso cref="GarsaliaLightVmBase" />
    /// <seealso cref="UI.Interfaces.Commands.Base.ICommandBase" />
    public abstract class CommandBase : GarsaliaLightVmBase, ICommandBase
    {
        /// <summary>
        /// Created lazily by StatusUpdater on first read, so the progress and cancel settings are
        /// captured once and later changes to them are not seen.
        /// </summary>
        private IExecutionStatusMessages _statusUpdater;
        /// <summary>
        /// Only used while it reports it can run this command; otherwise Runner falls back to the
        /// facade's runner.
        /// </summary>
        private ICommandRunner _runner;

        #region Properties

        /// <summary>
        /// Executes the command.
        /// </summary>
        public abstract Task Do();

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public abstract string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [last result].
        /// </summary>
        /// <value>
        /// <c>true</c> if [last result]; otherwise, <c>false</c>.
        /// </value>
        public bool LastResult { get; set; } = true;

        /// <summary>
        /// The _nested commands
        /// </summary>
        protected readonly List<ICommandBase> _nestedCommands = new List<ICommandBase>();

        /// <summary>
        /// Gets the delay in ms before updating the progress indicator for this command.
        /// If this value is null there will never be a progress indicator.  By default
        /// it will be set to 1 second.
        /// </summary>
        /// <value>
        /// The progress indicator delay.
        /// </value>
        public virtual int? ProgressIndicatorDelay { get; } = 1000;

        /// <summary>
        /// Gets a value indicating whether [block during execution].
        /// </summary>
        /// <value>
        /// <c>true</c> if [block during execution]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool BlockDuringExecution { get; } = true;

        /// <summary>
        /// Combined with Undoable in CanUndo, so a subclass that reports not undoable stays not
        /// undoable even if this is true.
        /// </summary>
        private bool _canUndo = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBase" /> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        protected CommandBase(IFacade facade)
        {
            // May be replaced later, for instance by DoNestedCommand, which gives a nested command
            // its parent's facade.
            Facade = facade;
        }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public virtual IFacade Facade { get; set; }

        /// <summary>
        /// Gets the progress updater.
        /// </summary>
        /// <value>
        /// The progress updater.
        /// </value>
        public virtual IUpdateProgress ProgressUpdater => null;

        /// <summary>
        /// Gets the status updater.
        /// </summary>
        /// <value>
        /// The status updater.
        /// </value>
        public IExecutionStatusMessages StatusUpdater => _statusUpdater ??
                                                         (_statusUpdater =
                                                             new StatusUpdater(ProgressHeader, ProgressMessage, ProgressIndicatorDelay, IsCancelable, BlockDuringExecution));

        /// <summary>
        /// Gets the runner.
        /// </summary>
        /// <value>The runner.</value>
        public ICommandRunner Runner
        {
            // An assigned runner that is null or declines this command is skipped; with no facade
            // the result is null and Run will throw.
            get => _runner?.CanRun(this) ?? false ? _runner : Facade?.CommandRunner;
            set => _runner = value;
        }

        protected IGraphicsPaneMgr _gfxPaneMgr => Facade.GraphicsPaneMgr;

        /// <summary>
        /// Gets the cad helper.
        /// </summary>
        /// <value>
        /// The cad helper.
        /// </value>
        protected ICadHelper CadHelper => Facade?.CadHelper;

        #endregion

        #region Methods

        /// <summary>
        /// Undoes this instance.
        /// </summary>
        public virtual async Task Undo()
        {
        }

        /// <summary>
        /// Redoes this instance.
        /// </summary>
        public virtual async Task Redo()
        {
            // By default redo simply runs Do again, so Do must be safe to repeat after an Undo.
            await Do();
        }

        /// <summary>
        /// Run this command's Do method
        /// </summary>
        /// <returns></returns>
        public Task Run() => Runner.Run(this);

        /// <summary>
        /// Run because we don't care to undo, so do skip writing a background file, etc.
        /// </summary>
        /// <returns></returns>
        public Task RunDoOnly()
        {
            // Clearing this before running keeps the run out of undo history.
            CanUndo = false;
            return Run();
        }

        /// <summary>
        /// Gets or sets the exception that this operation resulted in.
        /// </summary>
        /// <value>
        /// The last exception.
        /// </value>
        public Exception LastException { get; set; }

        /// <summary>
        /// Used for things like Alignment and Verify Points when we aren't yet really doing anything.
        /// It is important not to corrupt our history file (HistorySerializationCommand) with temporary things.
        /// </summary>
        /// <value>
        /// <c>true</c> if [undoable command]; otherwise, <c>false</c>.
        /// </value>
        public bool CanUndo { get => _canUndo && Undoable; set => _canUndo = value; }

        /// <summary>
        /// If this command is Undoable.  If not, this will return false.
        /// </summary>
        /// <value>
        /// <c>true</c> if undoable; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool Undoable => true;

        /// <summary>
        /// Gets the building.
        /// </summary>
        /// <value>
        /// The building.
        /// </value>
        public MetrologyBuilding Building => Facade?.Building;

        /// <summary>
        /// Sealed so every command displays its Description, falling back to the type name when
        /// Description is null.
        /// </summary>
        public sealed override string
            ToString() => Description ?? GetType().Name; //necessary to cancel derived classes from overriding ToString.

        /// <summary>
        /// Gets the icon resource.
        /// </summary>
        /// <value>
        /// The icon resource.
        /// </value>
        public virtual string IconResource => "BlankControlTemplate";

        /// <summary>
        /// Gets a value indicating whether this instance is cancelable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is cancelable; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsCancelable { get; }

        /// <summary>
        /// Setting CancelToken pushes the same source to nested commands added so far; commands
        /// nested later get it from DoNestedCommand.
        /// </summary>
        private CancellationTokenSource _cancelToken;
        public CancellationTokenSource CancelToken
        {
            get => _cancelToken;
            set
            {
                _cancelToken = value;
                foreach (var n in _nestedCommands)
                {
                    // Only commands already in _nestedCommands are updated here.
                    n.CancelToken = value;
                }
            }
        }

        /// <summary>
        /// Posts a build Request.
        /// </summary>
        /// <param name="toy"></param>
        protected void PostChangesToToy(Toy toy, bool requestSweep = true, bool onThingChangeToy = true)
        {
            if (onThingChangeToy)
            {
                // Skipped when the caller has already signalled the change itself.
                toy.OnThingChangedAutoCancel();
            }

            if (requestSweep)
            {
                // RequestDirtSweep does nothing while BlockSweeps is set, which is always the case
                // for nested commands.
                RequestDirtSweep();
            }
        }

        /// <summary>
        /// Gets the or add input bucket synchronously.
        /// </summary>
        /// <param name="toy">The toy.</param>
        /// <param name="prescribedChild">The prescribed child.</param>
        /// <returns></returns>
        protected async Task<(Cubby, bool wasCreated)> GetOrAddInputBucketSynchronously(Toy toy, PrescribedChild prescribedChild)
        {
            // An existing bucket is reused; the flag in the result tells the caller whether a new
            // one was made.
            var addedBucket = toy.GetPrescribedChild((int)prescribedChild)?.GetToy() as MetrologyBuildingToy;
            if (addedBucket != null)
            {
                return (addedBucket.GetFirstHolderOfMe(), false);
            }

            // Do is called directly instead of through the runner, so this creation gets no
            // progress display and is not kept for undo here.
            var createBucketCommand = new CreateInputBucketCommand(Facade, toy, prescribedChild);
            await createBucketCommand.Do();
            return (createBucketCommand.FirstNewCubbyCreated, true);
        }

        /// <summary>
        /// Helper for doing and returning nested commands that support undo.
        /// This needs to be an awaited call to DoNestedCommand, because it can't await a generic await, I wouldn't think.
        /// </summary>
        /// <typeparam name="TType">The type of the type.</typeparam>
        /// <param name="cmd">The command.</param>
        /// <returns></returns>
        protected virtual async Task<TType> DoNestedCommand<TType>(TType cmd) where TType : ICommandBase
        {
            // Adding the same instance twice would undo and dispose it twice, so a repeat call
            // returns it without running it again.
            if (_nestedCommands.Contains(cmd))
            {
                return cmd;
            }

            cmd.Facade = Facade;
            // Nested commands must not start their own sweep; the parent requests one for the
            // whole operation.
            cmd.BlockSweeps = true; //this forces a command to Undo/Redo, which works for nested commands.
            cmd.CancelToken = CancelToken;
            // Nested commands share the parent's runner along with its facade and cancellation.
            cmd.Runner = Runner;

            try
            {
                await cmd.Do();
            }
            catch (Exception ex)
            {
                // Failure is recorded on the nested command before the exception reaches the
                // parent.
                cmd.LastException = ex;
                cmd.LastResult = false;
                throw;
            }

            // Added only after Do succeeds, so a failed nested command is never undone or redone
            // by the parent.
            _nestedCommands.Add(cmd);
            return cmd;
        }

        public virtual bool BlockSweeps { get; set; }
        /// <summary>
        /// Called by PostChangesToToy and by undo and redo in derived classes.
        /// </summary>
        public virtual void RequestDirtSweep()
        {
            if (BlockSweeps)
            {
                return;
            }
            Facade.RequestDirtSweep();
        }

        /// <summary>
        /// Gets the last start.
        /// </summary>
        /// <value>
        /// The last start.
        /// </value>
        public DateTime LastStart { get; set; }

        /// <summary>
        /// Gets the last end.
        /// </summary>
        /// <value>
        /// The last end.
        /// </value>
        public DateTime LastEnd { get; set; }

        /// <summary>
        /// Gets the progress header.
        /// </summary>
        /// <value>
        /// The progress header.
        /// </value>
        public virtual string ProgressHeader => Strings.Please_Wait___;

        /// <summary>
        /// Gets the progress message.
        /// </summary>
        /// <value>
        /// The progress message.
        /// </value>
        public virtual string ProgressMessage => string.Format(Strings._0__in_progress___, Description);

        #endregion

        #region Disposal

        /// <summary>
        /// Called when [disposed].
        /// </summary>
        protected override void OnDispose()
        {
            // Nested commands belong to this command and are disposed together with it.
            foreach (var disposable in _nestedCommands)
            {
                disposable.Dispose();
            }

            _nestedCommands.Clear();
        }

        #endregion

        /// <summary>
        /// Resolved from the injector on each read, not cached.
        /// </summary>
        protected ILicenseAndAnalyticsWrapper Analytics => Injector.GetInstance<ILicenseAndAnalyticsWrapper>();

        /// <summary>
        /// Once set, this stops every later signal from this instance whatever key is passed.
        /// </summary>
        private bool _signaledAlready;

        /// <summary>
        /// async void: the caller cannot await this, and the call on Analytics is not awaited.
        /// </summary>
        protected async void SignalAnalytics(string analyticKey)
        {
            if (Globals.InUnitTest || _signaledAlready)
            {
                return; //this usually indicates an analytic that fires more than once before reset
            }

            // A null key returns before the flag is set, so a later non-null key can still signal.
            if (analyticKey == null)
            {
                return;
            }

            _signaledAlready = true;

            Analytics.SignalFeatureUseAsync(analyticKey); //somewhat surprisingly, delaying this removed 5 seconds.
        }
    }

    /// <summary>
    /// Message returns the given text unchanged, so it must already be localized for display.
    /// </summary>
    public class CommandFailureException : Exception
    {
        public override string Message { get; }
        public CommandFailureException(string localizedMessageForUser)
        {
            Message = localizedMessageForUser;
        }
    }
}
