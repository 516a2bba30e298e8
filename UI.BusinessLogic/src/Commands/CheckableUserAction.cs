/*
 * Adds an abstract IsChecked state to UserAction, which each derived action implements.
 */
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public abstract class CheckableUserAction : UserAction
    {
        public abstract bool IsChecked { get; }

        protected CheckableUserAction(IFacade facade) : base(facade){}
    }
}
