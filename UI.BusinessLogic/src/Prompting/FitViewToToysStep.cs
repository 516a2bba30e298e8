/*
 * Prompt step that, when it begins, fits the graphics view around a set of toys supplied by a
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class FitViewToToysStep : PromptStepBase
    {
        private readonly Func<List<Toy>> _toysToFit;

        public FitViewToToysStep(Func<List<Toy>> toysToFit)
        {
            _toysToFit = toysToFit;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the same delegate.
            return new FitViewToToysStep(_toysToFit);
        }

        protected override async Task OnBegin()
        {
            // The delegate runs at begin time, so the toys current at that moment are used; toys
            // without a view model are dropped.
            var vms = _toysToFit().Select(t => Facade.ViewModelForToy(t)).Where(tvm => tvm != null).ToList();
            var fitCommand = new GraphicsFitCommand(Facade) {ToyVmsToFit = vms};
            await fitCommand.Do();
        }
    }
}
