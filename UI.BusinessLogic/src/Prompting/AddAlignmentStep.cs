/*
 * Creates an alignment through a command and then marks an alignment active, with AlignmentHolder
 * as the state the steps share. AddAlignmentStep runs AddAlignmentCommand with the holder's
 * current behavior and writes the created alignment back into the holder. SetAlignmentActiveStep
 * reads its alignment from a delegate only when it begins, so it can pick up a value stored after
 * it was constructed. OnMakeCopy passes the same holder or delegate to each copy, so all copies
 * read and write one shared state.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Prompting;
using System;
using System.Threading.Tasks;

namespace UI.BusinessLogic.Prompting
{
    public class AlignmentHolder
    {
        private readonly Func<AlignmentBehavior> _behavior;

        public ToyHolder<Instrument> InstrumentForAlignment { get;  }

        public AlignmentHolder(Func<AlignmentBehavior> behavior,   ToyHolder<Instrument> instrumentForAlignment)
        {
            InstrumentForAlignment = instrumentForAlignment;
            _behavior = behavior;
        }
        public Alignment Alignment
        {
            get; set;
        }

        /// <summary>
        /// Evaluates the delegate on each read; nothing is cached.
        /// </summary>
        public AlignmentBehavior Behavior => _behavior();
    }

    public class AddAlignmentStep : PromptStepBase
    {
        protected readonly AlignmentHolder _holder;

        public CommandWithToyResult<Alignment> CreateAlignmentCmd { get; protected set; }

        public AddAlignmentStep(AlignmentHolder holder)
        {
            _holder = holder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddAlignmentStep(_holder);
        }

        protected override async Task OnBegin()
        {
            CreateAlignmentCmd = new AddAlignmentCommand(Facade, null, _holder.Behavior);
            await CreateAlignmentCmd.Run();
            // Replaces any alignment stored by an earlier run, since copies share this holder.
            _holder.Alignment = CreateAlignmentCmd.NewToy;
        }
    }

    public class SetAlignmentActiveStep : PromptStepBase
    {
        private readonly Func<Alignment> _alignment;

        public SetAlignmentActiveStep(Func<Alignment> holder)
        {
            _alignment = holder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SetAlignmentActiveStep(_alignment);
        }

        protected override async Task OnBegin()
        {
            SetAlignmentActiveCommand cmd = new SetAlignmentActiveCommand(Facade, _alignment(), true);
            await cmd.Run();
        }
    }
}
