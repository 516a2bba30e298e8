using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// Nifty static class with helpful functions when working with commands.
    /// </summary>
    public static class CommandHelper
    {
        /// <summary>
        /// Get bake feature behavior command for auto feature behavior
        /// </summary>
        /// <param name="toy">plane toy being considered, doesn't need to have the same behavior</param>
        /// <param name="facade">facade</param>
        /// <returns>bake command if appropriate</returns>
        public static BakeBehaviorCommand GetBakeBehaviorCommandForAutoFeatureBehavior(PlaneToy toy, IFacade facade)
        {
            // Walks from the plane through its first holder to the parent; any null step returns
            // null.
            Construction theConstruct = toy?.GetFirstHolderOfMe()?.GetToy()?.GetParent() as Construction;
            if (theConstruct?.Behavior is AutoFeatureBehavior)
            {
                return new BakeBehaviorCommand(facade, theConstruct, (theConstruct.Behavior as AutoFeatureBehavior).SelectedBehavior);
            }
            return null;
        }

        /// <summary>
        /// Create a generic command from a bunch of commands, but with an empty DO.
        /// This is useful if the commands get executed as something else before this command
        /// is created, so an empty DO is perfectly acceptable, and returns the command
        /// made such that it can be added to the history.
        /// </summary>
        /// <param name="facade">the facade</param>
        /// <param name="cmds">the list of commands for undo purposes</param>
        /// <param name="cmdDescription">the description</param>
        /// <returns>the new command</returns>
        public static ICommandBase CreateCommandWithEmptyDo(IFacade facade, List<ICommandBase> cmds, Func<string> cmdDescription)
        {
            // Returns null when no command succeeded, so nothing empty lands in history.
            if(cmds.All(cmd => !cmd.LastResult))
            {
                return null;
            }
            // Undo runs the commands newest first, so each undoes against the state its own Do
            // left; redo keeps the original order.
            List<ICommandBase> cmdsReversed = cmds.MakeCopy<List<ICommandBase>>();
            cmdsReversed.Reverse();
            var genericCmd = new GenericCommand(facade);
            genericCmd.OnlyNestedCommands = true;
            genericCmd.Description = cmdDescription();
            genericCmd.OnDo = async () => 
            {
                // Do only records the already-executed commands as nested and blocks their own
                // sweeps, so one sweep covers the whole group.
                foreach(var cmd in cmds)
                {
                    cmd.BlockSweeps = true;
                    genericCmd.NestedCommands.Add(cmd);
                    genericCmd.DoOnNested?.Invoke(cmd);
                }
                genericCmd.RequestDirtSweep();
            };
            genericCmd.OnUndo = async () => {
                // Updates stay paused while the group is undone or redone, then one dirt sweep
                // runs at the end.
                await facade.ExecuteWithPausedUpdateResponse(async () => 
                {
                    foreach(var cmd in cmdsReversed)
                    {
                        await cmd.Undo();
                    }
                    genericCmd.RequestDirtSweep();
                    return true;
                });
            };
            genericCmd.OnRedo = async () => {
                await facade.ExecuteWithPausedUpdateResponse(async () => 
                {
                    foreach (var cmd in cmds)
                    {
                        await cmd.Redo();
                    }
                    genericCmd.RequestDirtSweep();
                    return true;
                });
            };
            return genericCmd;
        }
    }
}
