using System;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Generic Multiple Command class.
    /// </summary>
    public class MultiCommand : NestedCommandBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MultiCommand");
        protected string _description;
        /// <summary>
        /// commands
        /// </summary>
        public GarsaliaThreadSafeList<ICommandBase> Commands { get; } = new GarsaliaThreadSafeList<ICommandBase>();

        /// <inheritdoc />
        public override bool OnlyNestedCommands { get; set; } = true;

        /// <summary>
        /// Create a simple multiple command from the list of commands.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="description">Description</param>
        public MultiCommand(IFacade facade, string description = null)
            : base(facade)
        {
            _description = description;
        }

        /// <summary>
        /// Create a simple multiple command from the list of commands.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="cmds">commands to execute</param>
        /// <param name="description">Description</param>
        public MultiCommand(IFacade facade, System.Collections.Generic.IEnumerable<ICommandBase> cmds, string description = null)
            : base(facade)
        {
            if (cmds == null)
                throw new ArgumentNullException(nameof(cmds));
            // A list is used as is, so a caller's list is enumerated once and not copied before
            // the empty check.
            var commands = cmds as System.Collections.Generic.IList<ICommandBase> ?? cmds.ToList();
            // An empty sequence is rejected, since the default description is taken from the first
            // command.
            if (!commands.Any())
                throw new ArgumentNullException(nameof(cmds));
            Commands.AddRange(commands);
            // Without an explicit description, the group is named after its first command.
            _description = description ?? commands.First().Description;
        }

        /// <summary>
        /// Create a simple multiple command from the list of commands.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="description">Description</param>
        /// <param name="cmds">commands to execute</param>
        public MultiCommand(IFacade facade, string description, params ICommandBase[] cmds)
            : this(facade, cmds)
        {
            _description = description;
        }

        /// <summary>
        /// Create a simple multiple command from the list of commands.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="cmds">commands to execute</param>
        public MultiCommand(IFacade facade, params ICommandBase[] cmds)
            : base(facade)
        {
            // An empty params array is accepted here: the description stays null and the group has
            // no commands.
            _description = cmds.FirstOrDefault()?.Description;
            Commands.AddRange(cmds);
        }

        protected override bool Undoable
        {
            // The group can be undone only if it has members and every member can.
            get { return Commands.Any() && Commands.All(cmd => cmd.CanUndo); }
        }

        /// <summary>
        /// Gets the Action description.
        /// </summary>
        public override string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// "Do" our command
        /// </summary>
        public override async Task Do()
        {
            // On a first Do every member runs as a nested command, and a null entry is logged and
            // skipped.
            if (!AlreadyDone)
            {
                foreach (var cmd in Commands)
                {
                    if (cmd is null)
                        logger.Error("null Command!");
                    else
                        await DoNestedCommand(cmd);
                }
                RequestDirtSweep();
            }
            else
            {
                //If we see here it is because we're alreadyDone so instead of Going do to to a redo we
                //Just add the commands directly
                foreach (var cmd in Commands)
                {
                    cmd.BlockSweeps = true;
                    NestedCommands.Add(cmd);
                    DoOnNested?.Invoke(cmd);
                }
            }

            RefreshingDisconnectedViewModels?.Invoke();
        }

        /// <summary>
        /// "Undo" our command
        /// </summary>
        public override async Task Undo()
        {
            // Update responses stay paused while the members undo, so listeners see one change
            // rather than one per member.
            await Facade.ExecuteWithPausedUpdateResponse(async () =>
            {
                // Members are undone in reverse order, so later edits that build on earlier ones
                // are rolled back first.
                foreach (var cmd in Commands.Reverse())
                {
                    await cmd.Undo();
                }

                RequestDirtSweep();
                RefreshingDisconnectedViewModels?.Invoke();
                return true;
            });
        }

        /// <summary>
        /// The main redo function
        /// </summary>
        public override async Task Redo()
        {
            await Facade.ExecuteWithPausedUpdateResponse(async () =>
            {
                foreach (var cmd in Commands)
                {
                    await cmd.Redo();
                }

                RequestDirtSweep();
                RefreshingDisconnectedViewModels?.Invoke();
                return true;
            });
        }

        /// <summary>
        /// Progress and display settings come from the first nested command that ran, or from the
        /// base when none has run yet.
        /// </summary>
        private ICommandBase GetFirst()
        {
            return _nestedCommands.FirstOrDefault();
        }

        /// <inheritdoc />
        public override int? ProgressIndicatorDelay
        {
            get
            {
                var first = GetFirst();
                return first == null ? base.ProgressIndicatorDelay : first.ProgressIndicatorDelay;
            }
        }

        /// <inheritdoc />
        public override IUpdateProgress ProgressUpdater => GetFirst()?.ProgressUpdater ?? base.ProgressUpdater;

        /// <inheritdoc />
        public override string ProgressHeader => GetFirst()?.ProgressHeader ?? base.ProgressHeader;

        /// <inheritdoc />
        public override string ProgressMessage => GetFirst()?.ProgressMessage ?? base.ProgressMessage;

        /// <inheritdoc />
        public override bool BlockDuringExecution => GetFirst()?.BlockDuringExecution ?? base.BlockDuringExecution;

        /// <inheritdoc />
        public override string IconResource => GetFirst()?.IconResource ?? base.IconResource;

        public Action RefreshingDisconnectedViewModels { get; set; }
    }
}
