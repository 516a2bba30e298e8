/*
 * Pushes a change on one toy's view model out to the computed things that depend on its toy, so
 * the colorizer commands can mark them changed and learn whether a dirt sweep is needed.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    internal static class ComputedHelper
    {
        public static bool OnThingChangeToDescendants(IFacade facade, IToyViewModel toleraceOwnerVm)
        {
            var dirty = false;
            if (toleraceOwnerVm is IProvideColorizationSettingsViewModel)
                toleraceOwnerVm.ProcessorRefresh();
            var computable = toleraceOwnerVm.GetToy() as IComputable;
            if (computable != null)
            {
                // Each dependent and each unique descendant of it goes to
                // OnThingChangedAutoCancel, and any dependent makes the result true; a toy that is
                // not IComputable, or has no dependents, returns false.
                foreach (var computedThing in computable.GetComputedDependents())
                {
                    facade.Building.OnThingChangedAutoCancel(computedThing);
                    computedThing.GetUniqueDescendentToys().ForEach(d => facade.Building.OnThingChangedAutoCancel(d));
                    dirty = true;
                }
            }
            return dirty;
        }
    }
}
