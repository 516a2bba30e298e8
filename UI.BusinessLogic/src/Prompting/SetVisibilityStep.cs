/*
 * Applies a desired visibility state to a list of toys through SetVisibilityCommand when the step
 * begins. The list is fetched from the delegate at that moment, so it reflects the toys current at
 * begin. Copies share the same delegate and state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class SetVisibilityStep : PromptStepBase
    {
        private readonly System.Func<List<Toy>> _toyFunc;
        private readonly VisibilityState _desiredVis;

        public SetVisibilityStep(System.Func<List<Toy>> toyFunc, VisibilityState desiredVis)
        {
            _toyFunc = toyFunc;
            _desiredVis = desiredVis;
        }
        protected override IPromptStep OnMakeCopy()
        {
            return new SetVisibilityStep(_toyFunc, _desiredVis);
        }

        protected override async Task OnBegin()
        {
            var command = new SetVisibilityCommand(Facade, _toyFunc(), _desiredVis);
            await command.Run();
        }
    }
}
