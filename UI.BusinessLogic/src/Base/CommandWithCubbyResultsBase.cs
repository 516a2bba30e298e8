using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Base
{
    /// <summary>
    /// A command who's only result is usually the output of a single toy.  This handles undoing of implied commands, so you don't need to do anything to support 
    /// undo and redo.  Needs to return the damn thing in got in, if it created one, this is what this thing handles.
    /// </summary>
    public abstract class CommandWithCubbyResultsBase : CommandBase
    {
        /// <summary>
        /// The _new cubbies created
        /// </summary>
        private readonly List<Cubby> _newCubbiesCreated = new List<Cubby>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBase" /> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        protected CommandWithCubbyResultsBase(IFacade facade) : base(facade)
        {
            // A read-only view of the private list, so new cubbies added later appear in it.
            NewCubbiesCreated = new ReadOnlyCollection<Cubby>(_newCubbiesCreated);
        }

        /// <summary>
        /// Adds a cubby to undo, if the command is ever undone.
        /// </summary>
        /// <param name="cub"></param>
        protected void AddToUndo(Cubby cub)
        {
            // Null is ignored, so callers may pass an optional result straight in.
            if (cub == null)
            {
                return;
            }

            AddToUndo(cub.Yield());
        }

        /// <summary>
        /// Adds to undo.
        /// </summary>
        /// <param name="cubs">The cubs.</param>
        protected void AddToUndo(IEnumerable<Cubby> cubs)
        {
            // Cubbies already tracked are dropped, so the same cubby never gets two delete steps.
            var toRemove = cubs.Except(_newCubbiesCreated).ToList();
            if (!toRemove.Any())
            {
                return;
            }

            // Undoing this command deletes the created cubbies; redoing it restores them by
            // undoing the delete.
            var delete = new DeleteCommand(Facade, toRemove);
            bool done = false;
            _nestedCommands.Add(new GenericCommand(Facade)
            {
                OnDo = async () => { },
                OnUndo = async () =>
                {
                    // The first undo runs the delete; later undos call Redo on it, because Do has
                    // already run once.
                    if (done)
                    {
                        await delete.Redo();
                    }
                    else
                    {
                        await delete.Do();
                    }
                    done = true;
                },
                OnRedo = async () =>
                {
                    await delete.Undo();
                },
                OnDisposal = () =>
                {
                    delete.Dispose();
                }
            });
            // Tracking these makes NewCubbiesCreated non-empty, which makes the command undoable.
            _newCubbiesCreated.AddRange(toRemove);
        }

        /// <summary>
        /// Gets the first new cubby created.
        /// </summary>
        /// <value>
        /// The first new cubby created.
        /// </value>
        public Cubby FirstNewCubbyCreated => NewCubbiesCreated.FirstOrDefault();

        /// <summary>
        /// Gets the new cubbies created.
        /// </summary>
        /// <value>
        /// The new cubbies created.
        /// </value>
        public ReadOnlyCollection<Cubby> NewCubbiesCreated { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CommandWithCubbyResultsBase"/> is undoable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if undoable; otherwise, <c>false</c>.
        /// </value>
        protected override bool Undoable => NewCubbiesCreated.Count > 0;

        /// <summary>
        /// Undoes this instance.
        /// </summary>
        public override async Task Undo()
        {
            // Reverse changes the list in place, so undo walks the steps newest first and the list
            // is left reversed.
            _nestedCommands.Reverse();
            foreach (var c in _nestedCommands)
            {
                await c.Undo();
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// Redoes this instance.
        /// </summary>
        public override async Task Redo()
        {
            // Reversing again after Undo brings the list back to its original order, so redo
            // replays the steps oldest first. Undo and Redo must alternate for the order to hold.
            _nestedCommands.Reverse();
            foreach (var c in _nestedCommands)
            {
                await c.Redo();
            }

            RequestDirtSweep();
        }

        /// <summary>
        /// Called when [disposed].
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();

            // Only created toys that are disconnected after undo are disposed; toys still in the
            // building are left alone.
            var disconnected = NewCubbiesCreated.Select(c => c?.GetToy()).Where(t => t != null && t.IsDisconnected());

            foreach (var t in disconnected)
            {
                t.Dispose();
            }
        }

        /// <summary>
        /// Handles this.
        /// </summary>
        /// <typeparam name="TType">The type of the t type.</typeparam>
        /// <param name="cmd">The command.</param>
        /// <returns></returns>
        protected override async Task<TType> DoNestedCommand<TType>(TType cmd)
        {
            var ret = await base.DoNestedCommand(cmd);

            if (cmd is CommandWithCubbyResultsBase c)
            {
                // Cubbies created by a nested command count as results of this one, so undoability
                // and FirstNewCubbyCreated include them.
                _newCubbiesCreated.AddRange(c.NewCubbiesCreated.Except(_newCubbiesCreated));
            }

            return ret;
        }
    }
}
