/*
 * Keeps an action's can-execute state in step with the parts of application state chosen by a
 * flags value that a subclass overrides. Whenever the facade changes, old subscriptions are
 * disposed and, for each set flag, a gate predicate and usually an event subscription are rebuilt.
 * Each event only asks the UI to re-query can-execute. The token list is the state shared by that
 * rebuild and Dispose, which empties it before the subclass hook runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public abstract class SubscribingUserAction : UserAction, ISubscribingUserAction
    {
        /// <summary>
        /// Flags may be combined to choose which application changes refresh this action's
        /// can-execute state.
        /// </summary>
        [Flags]
        protected enum Subscriptions
        {
            None = 0,
            /// <summary>
            /// Bit values must stay distinct powers of two so the flags can be combined.
            /// </summary>
            Prompting = (1 << 0),
            Selection = (1 << 1),
            InstrumentExistenceInFacade = (1 << 2),
            CadExistenceInFacade = (1 << 3),
            CloudExistenceInFacade = (1 << 4),
            PrimaryHudModelExists = (1 << 5),
            InstrumentConnectionStatusChanged = (1 << 6)
        }

        /// <summary>
        /// Read once per facade change, so a new value returned later takes effect only at the next
        /// rebuild. For example, Prompting | Selection (value 3) yields two gates and two tokens.
        /// </summary>
        protected virtual Subscriptions Subscription => Subscriptions.None;
        private readonly List<IDisposable> _tokens = new List<IDisposable>();
        protected SubscribingUserAction()
        {
        }

        protected override void OnFacadeChanged()
        {
            // Each flag adds its gate to can-execute and a subscription that re-queries it.
            _tokens.ForEach(t => t.Dispose());
            _tokens.Clear();
            _canExecutes.Clear();
            var s = Subscription;
            if (s.HasFlag(Subscriptions.Prompting))
            {
                _canExecutes.Add(PromptingCanExecute);
                // If the prompting manager does not implement INotifyPropertyChanged, the gate is
                // still added, but nothing triggers a re-query when prompting starts or stops.
                if (Facade.PromptingManager is INotifyPropertyChanged prompting)
                    _tokens.Add(prompting.ObservePropertyChanged().Subscribe(OnPromptingPropertyChanged));
            }
            if (s.HasFlag(Subscriptions.Selection))
            {
                _canExecutes.Add(SelectionCanExecute);
                _tokens.Add(Facade.SelectionManager.Events.Register(SelectionEvents.SelectionChanged, OnSelectionChanged));
            }
            if (s.HasFlag(Subscriptions.InstrumentExistenceInFacade))
                _canExecutes.Add(InstrumentCanExecute);
            if (s.HasFlag(Subscriptions.CadExistenceInFacade))
                _canExecutes.Add(CadCanExecute);
            if (s.HasFlag(Subscriptions.CloudExistenceInFacade))
                _canExecutes.Add(CloudCanExecute);
            // The three content flags share one subscription to the content info. Setting all
            // three (value 28) adds three gates but only one token.
            if ((s & (Subscriptions.InstrumentExistenceInFacade | Subscriptions.CadExistenceInFacade | Subscriptions.CloudExistenceInFacade)) != 0)
                _tokens.Add(Facade.FacadeContentInfo.ObservePropertyChanged().Subscribe(OnContentInfoPropertyChanged));
            if (s.HasFlag(Subscriptions.PrimaryHudModelExists))
            {
                _canExecutes.Add(PrimaryHudModelExists);
                _tokens.Add(Facade.EventAggregator.GetEvent<BecomeHudModel>().Subscribe(OnPrimaryHudModelChanged));
            }
            // This flag adds no gate and only re-queries on connection events. It is skipped
            // without notice when Aggregator is null.
            if (s.HasFlag(Subscriptions.InstrumentConnectionStatusChanged) && Aggregator != null)
                _tokens.Add(Aggregator.GetEvent<InstrumentConnectedEvent>().Subscribe(OnInstrumentConnected));
        }

        protected virtual bool PromptingCanExecute()
        {
            // Blocked while a prompt is active.
            return !Facade.PromptingManager.PromptingActive;
        }
        protected virtual bool SelectionCanExecute()
        {
            // An empty set of context view models blocks execution.
            return ContextToyViewModels.Any();
        }
        protected virtual bool InstrumentCanExecute()
        {
            return Facade.FacadeContentInfo.InstrumentsExistInFacade;
        }
        protected virtual bool CadCanExecute()
        {
            return Facade.FacadeContentInfo.CadExistsInFacade;
        }
        protected virtual bool CloudCanExecute()
        {
            return Facade.FacadeContentInfo.CloudsExistInFacade;
        }

        /// <summary>
        /// Unlike the other gates, this one is private, so a subclass cannot override it.
        /// </summary>
        private bool PrimaryHudModelExists()
        {
            return Facade.InstManager.PrimaryHudModel != null;
        }

        private void OnSelectionChanged(object items)
        {
            // Every handler only re-queries can-execute on the UI thread; the payloads are
            // ignored.
            this.RaiseCanExecuteChangedOnUi();
        }

        private void OnPromptingPropertyChanged(EventPattern<PropertyChangedEventArgs> args)
        {
            this.RaiseCanExecuteChangedOnUi();
        }

        private void OnContentPropertyChanged(EventPattern<PropertyChangedEventArgs> args)
        {
            this.RaiseCanExecuteChangedOnUi();
        }

        private void OnContentInfoPropertyChanged(EventPattern<PropertyChangedEventArgs> args)
        {
            this.RaiseCanExecuteChangedOnUi();
        }

        private void OnPrimaryHudModelChanged(IInstrumentToyViewModel model)
        {
            this.RaiseCanExecuteChangedOnUi();
        }

        private void OnInstrumentConnected(InstrumentConnectedPayload payload)
        {
            this.RaiseCanExecuteChangedOnUi();
        }

        private bool _disposed;
        public void Dispose()
        {
            // Repeated Dispose calls do nothing, so the subscription tokens are disposed only
            // once.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _tokens.ForEach(t => t.Dispose());
            _tokens.Clear();
            _canExecutes.Clear();
            // Subclasses release their own resources here, after the subscriptions are gone.
            OnDispose();
        }

        /// <summary>
        /// Runs only on the first Dispose, after all tokens and gates are cleared.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
    }
}
