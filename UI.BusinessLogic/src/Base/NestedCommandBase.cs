using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Base
{
    /// <summary>
    /// A command base that supports nested commands.
    /// </summary>
    /// <seealso cref="UI.BusinessLogic.Base.CommandBase" />
    /// <seealso cref="UI.Interfaces.Commands.Base.ICommandBase" />
    public abstract class NestedCommandBase : CommandBase, IMayRepresentNestedCommands
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBase" /> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        protected NestedCommandBase(IFacade facade) : base(facade)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether [already done].
        /// </summary>
        /// <value>
        /// <c>true</c> if [already done]; otherwise, <c>false</c>.
        /// </value>
        public bool AlreadyDone { protected get; set; }

        /// <summary>
        /// Gets the nested commands.
        /// </summary>
        /// <value>
        /// The nested commands.
        /// </value>
        public List<ICommandBase> NestedCommands => _nestedCommands;

        /// <summary>
        /// 
        /// Gets or sets a boolean value indicating whether this command only manifests through nested commands.  
        /// This is the case of creating a DragDropCommand where the Undo returns to the original position, but no TransformToy is created
        /// because a snap occurred, or more simply, a click-n-drag where the drag didn't move the object.
        /// 
        /// Setting this to false allows the CommandsToTimelinesConverter to add this command when it has no toy result.  Otherwise, it assumes a no-op at timeline creation 
        /// and crashes horribly.
        /// 
        /// </summary>
        public virtual bool OnlyNestedCommands { get; set; }

        /// <summary>
        /// Runs on each nested command before its Do; this version sets no Runner, so the hook can
        /// be used to assign one.
        /// </summary>
        public Action<ICommandBase> DoOnNested { get; set; }
        /// <summary>
        /// Helper for doing and returning nested commands that support undo.
        /// This needs to be an awaited call to DoNestedCommand, because it can't await a generic await, I wouldn't think.
        /// </summary>
        /// <typeparam name="TType">The type of the type.</typeparam>
        /// <param name="cmd">The command.</param>
        /// <returns></returns>
        protected override async Task<TType> DoNestedCommand<TType>(TType cmd)
        {
            // Same rules as the base method, except the runner is not copied from the parent.
            if (_nestedCommands.Contains(cmd))
            {
                return cmd;
            }

            cmd.Facade = Facade;
            cmd.BlockSweeps = true; //this forces a command to Undo/Redo, which works for nested commands.
            cmd.CancelToken = CancelToken;
            DoOnNested?.Invoke(cmd);

            try
            {
                await cmd.Do();
            }
            catch (Exception ex)
            {
                cmd.LastException = ex;
                cmd.LastResult = false;
                throw;
            }

            _nestedCommands.Add(cmd);
            return cmd;
        }
    }
}
