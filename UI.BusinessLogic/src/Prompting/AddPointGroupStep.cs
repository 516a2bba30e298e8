/*
 * Before prompting goes on, makes sure the alignment has a point group, creating an "additional
 * points" group if none exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Prompting;
using GARSALIA.Data.Metrology;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddPointGroupStep : PromptStepBase 
    {
        private readonly Func<Alignment> _alignment;

        public AddPointGroupStep(Func<Alignment> alignment)
        {
            _alignment = alignment;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddPointGroupStep(_alignment);
        }

        protected override async Task OnBegin()
        {
            // A group is created only when no PointGroupToy exists among the alignment's
            // descendants, so repeating the step adds no duplicates.
            if (_alignment().GetSpecificDescendentToys<PointGroupToy>().FirstOrDefault() == null)
            {
                // The _alignment delegate is evaluated again here. The new group goes under the
                // holder of the alignment's actual input bucket.
                await new CreatePointGroupCommand(Facade, _alignment().GetActualInputBucket().GetFirstHolderOfMe(), null, false) { Name = Strings.Additional_Pts }.Run().ConfigureAwait(true);
            }
        }
    }
}
