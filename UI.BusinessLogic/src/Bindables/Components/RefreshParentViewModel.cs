/*
 * Base for child view models that hold the facade and a callback supplied by their owner.
 * RefreshParent invokes that callback, letting a child have its owner act after a change.
 */
using System;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables.Components
{
    public class RefreshParentViewModel : RefreshableVmBase
    {
        private readonly Action _refreshParent;

        public RefreshParentViewModel(Action refreshParent, IFacade facade)
        {
            Facade = facade;
            _refreshParent = refreshParent;
        }

        public IFacade Facade { get; }

        protected void RefreshParent()
        {
            _refreshParent();
        }
    }
}
