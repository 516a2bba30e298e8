using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Prompting;
using System;
using System.Threading.Tasks;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Adds a new toy, might be a normal toy like a group but could also be a construction
    /// </summary>
    /// <typeparam name="TType"></typeparam>
    public class AddToyStep<TType> : PromptStepBase
        where TType : Toy
    {
        /// <summary>
        /// A factory, so each run or copy builds a fresh command.
        /// </summary>
        private readonly Func<CommandWithToyResult<TType>> _createToyCmd;
        private readonly ToyHolder<TType> _holder;

        public AddToyStep(Func<CommandWithToyResult<TType>> createToyCmd, ToyHolder<TType> holder)
        {
            _createToyCmd = createToyCmd;
            _holder = holder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddToyStep<TType>(_createToyCmd, _holder);
        }

        /// <summary>
        /// Runs without user input; the created item goes into the shared holder so later steps can
        /// use it.
        /// </summary>
        protected override async Task OnBegin()
        {
            var cmd = _createToyCmd();
            await cmd.Run();
            _holder.Toy = cmd.NewToy;
        }

    }
}
