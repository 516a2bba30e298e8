/*
 * A reference collection that also tells its owner whenever its contents change. Each item
 * registered or unregistered, and each list-change event it handles, runs the owner's
 * dependency-changed hook, publishes a dependency change and notifies the owner's dependees.
 */
namespace FennoVan.Backend.Model.Collections {

    using Interfaces;
    using Communication.Messaging.Data;

    public class ObservableInputsCollection : ObservableReferenceCollection {
        public ObservableInputsCollection(Item owner, string listName, IModelManager manger)
            : base(owner, listName, manger) {
        }

        /// <summary>
        /// Register runs once per item, so a bulk add notifies once per item. For example, AddRange
        /// of three items gives three notifications.
        /// </summary>
        protected override void RegisterContainingCollection(Item item) {
            base.RegisterContainingCollection(item);
            NotifyOwnerOnDependencyChanged();
        }

        protected override void UnregisterContainingCollection(Item item) {
            base.UnregisterContainingCollection(item);
            NotifyOwnerOnDependencyChanged();
        }

        internal void NotifyOwnerOnDependencyChanged() {
            _owner.OnDependencyChanged();
            _owner.ModelManager.PublishDependencyChanged(_owner);
            _owner.DependencyManager.NotifyDependeesOnChange();
        }

        /// <summary>
        /// The base applies the event first, so the owner is notified about the list as it now
        /// stands.
        /// </summary>
        public override void HandleListChanged(ListChangedEvent e)
        {
            base.HandleListChanged(e);
            _owner.OnDependencyChanged();
            _owner.ModelManager.PublishDependencyChanged(_owner);
            _owner.DependencyManager.NotifyDependeesOnChange();
        }

    }
}
