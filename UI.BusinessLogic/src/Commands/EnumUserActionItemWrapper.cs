/*
 * Represents one enum value as a checkable menu item. Its title, check state and command all come
 * from functions supplied by the owning EnumUserAction.
 */
using System;
using System.Threading.Tasks;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class EnumUserActionItemWrapper<T> : CheckableUserAction where T : Enum
    {
        private readonly T _item;
        private readonly Predicate<T> _isSelected;
        private readonly Func<T, ICommandBase> _onSelected;
        private readonly Func<T, string> _getLocalizedName;

        public EnumUserActionItemWrapper(IFacade facade, T item, Predicate<T> isSelected,
            Func<T, ICommandBase> onSelected, Func<T, string> getLocalizedName) : base(facade)
        {
            _item = item;
            _isSelected = isSelected;
            _onSelected = onSelected;
            _getLocalizedName = getLocalizedName;
        }

        /// <summary>
        /// Builds a fresh command for the value on each execution and runs it.
        /// </summary>
        protected override async Task OnExecute()
        {
            await _onSelected(_item).Run();
        }

        /// <summary>
        /// Title and check state are recomputed on every read, so they follow the current
        /// selection.
        /// </summary>
        public override string MenuTitle => _getLocalizedName(_item);

        public override bool IsChecked => _isSelected(_item);
    }
}
