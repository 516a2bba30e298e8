/*
 * Builds a submenu action with one checkable item per value of an enum type. The constructor wraps
 * each value in an EnumUserActionItemWrapper. Each item's check state and command are computed
 * when asked, from the context view models that pass IsToyVmSelectable. The parent action itself
 * does nothing when executed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public abstract class EnumUserAction<T> : UserAction, IUserActionWithSubMenuItems where T : Enum
    {
        public List<IUserAction> SubMenuItems { get; } = new List<IUserAction>();

        protected abstract Func<T, List<IToyViewModel>, bool> IsEnumSelected { get; }
        protected abstract Func<T, List<IToyViewModel>, ICommandBase> OnSelected { get; }
        protected abstract Func<T, string> GetLocalizedName { get; }
        protected abstract Func<IToyViewModel, bool> IsToyVmSelectable { get; }

        protected EnumUserAction(IFacade facade) : base(facade)
        {
            // GetLocalizedName is read here, during base construction, so a derived getter runs
            // before the derived constructor body. IsEnumSelected and OnSelected are read only
            // later, inside the lambdas.
            Enum.GetValues(typeof(T)).Cast<T>().ToList().ForEach(o =>
            {
                SubMenuItems.Add(new EnumUserActionItemWrapper<T>(Facade, o,
                    enumType =>
                    {
                        var vms = ContextToyViewModels.Where(IsToyVmSelectable).ToList();
                        return IsEnumSelected(enumType, vms);
                    },
                    enumType =>
                    {
                        var vms = ContextToyViewModels.Where(IsToyVmSelectable).ToList();
                        return OnSelected(enumType, vms);
                    }, GetLocalizedName));
            });
        }

        protected override async Task OnExecute()
        {
            await Task.CompletedTask;
        }
    }
}
