/*
 * Base for menu actions: an async command whose execution runs OnExecute and whose availability
 * combines OnCanExecute with every function added to _canExecutes. Subclasses supply MenuTitle and
 * OnExecute, and may override the display properties and Priority. The Context properties give the
 * selection to act on, taken from OverrideSelection when it is set and otherwise from the facade's
 * selection manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using CommonServiceLocator;
using Prism.Events;
using UI.Injection;

namespace UI.BusinessLogic.Commands
{
    public abstract class UserAction : AsyncDelegateCommand, IUserAction
    {
        protected readonly List<Func<bool>> _canExecutes = new List<Func<bool>>();

        /// <summary>
        /// Each lookup goes through IoC.Current again and yields null when no container is set.
        /// </summary>
        protected static IServiceLocator Injector => IoC.Current?.Container;

        protected static IDispatcher Dispatcher => Injector?.GetInstance<IDispatcher>();

        protected static IEventAggregator Aggregator => Injector?.GetInstance<IEventAggregator>();

        protected UserAction(IFacade facade)
            : this()
        {
            Facade = facade;
        }

        protected abstract Task OnExecute();

        protected UserAction()
            : base(null, null)
        {
            // All returns true on an empty list, so with no extra checks OnCanExecute alone
            // decides.
            _canExecute = (_) => OnCanExecute() && _canExecutes.All(e => e());
        }

        private IFacade _facade;
        /// <summary>
        /// OnFacadeChanged runs on every non-null assignment, including assigning the same facade
        /// again, but not when the facade is set to null.
        /// </summary>
        public IFacade Facade { get => _facade; set { _facade = value; if (_facade != null) { OnFacadeChanged(); } } }

        protected virtual void OnFacadeChanged()
        {
        }

        protected virtual bool OnCanExecute() => true;

        protected override async Task AsyncRunner(object parameter)
        {
            var task = OnExecute();
            // A null task from OnExecute is treated as already finished instead of being awaited.
            if (task != null)
            {
                await task;
            }
        }

        public virtual string Tooltip => "";
        public virtual string InputGestureText => "";
        public virtual string IconResource => "BlankControlTemplate";
        public abstract string MenuTitle { get; }

        /// <summary>
        /// Defaults to int.MaxValue, so actions that do not override it share the largest value.
        /// </summary>
        public virtual int Priority => int.MaxValue;
        public virtual List<IDataTreeNode> OverrideSelection { get; set; }
        /// <summary>
        /// With an override list, only ICubbyViewModel entries count and other tree nodes are
        /// dropped.
        /// </summary>
        protected List<Toy> ContextToys => OverrideSelection == null
                ? Facade.SelectionManager.SelectedToys
                : OverrideSelection.OfType<ICubbyViewModel>().Select(c => c.ToyViewModel.GetToy()).ToList();

        protected List<IToyViewModel> ContextToyViewModels => OverrideSelection == null
                ? Facade.SelectionManager.SelectedToyViewModels
                : OverrideSelection.OfType<ICubbyViewModel>().Select(c => c.ToyViewModel).ToList();

        protected List<Cubby> ContextCubbies => OverrideSelection == null
                ? Facade.SelectionManager.SelectedCubbies
                : OverrideSelection.OfType<ICubbyViewModel>().Select(cvm => cvm.Cubby).ToList();

        protected List<ICubbyViewModel> ContextCubbyViewModels => OverrideSelection == null
                ? Facade.SelectionManager.SelectedCubbyViewModels
                : OverrideSelection.OfType<ICubbyViewModel>().ToList();

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Raises change notifications for the localized MenuTitle and Tooltip, so bound UI reads
        /// them again after a language switch.
        /// </summary>
        public void OnCultureChanged()
        {
            OnPropertyChanged(nameof(MenuTitle));
            OnPropertyChanged(nameof(Tooltip));
        }
    }
}
