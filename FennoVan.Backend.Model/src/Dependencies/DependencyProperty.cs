/*
 * Holds a single dependency reference for an owner Item. The setters compare the new value with
 * the current one, move registration from the old dependency's DependencyManager to the new one,
 * then notify the owner. The SetAndNotify overloads also publish a property change; Set does not.
 * Release drops the reference and then either deletes the owner or publishes a change to null.
 */
namespace FennoVan.Backend.Model.Dependencies {

    using System;
    using System.Collections.Generic;
    using LanreFen.FennoVan.Core.Data;

    public class DependencyProperty {

        private readonly string _propertyName;

        /// <summary>
        /// The current reference. It is null when unset, or after Release without deleteOnRelease.
        /// </summary>
        private IDependency _dependency;
        private readonly bool _deleteOnRelease;

        public DependencyProperty(Item owner, string propertyName, bool deleteOnRelease = false) {
            Owner = owner;
            _propertyName = propertyName;
            _deleteOnRelease = deleteOnRelease;
        }

        internal Item Owner { get; }

        public T Get<T>() where T : IDependency {
            return (T) _dependency;
        }

        public bool SetAndNotify<T>(T value) where T : IDependency {
            // An equal value returns false with no side effect, so repeated sets publish nothing.
            if (EqualityComparer<T>.Default.Equals((T) _dependency, value)) {
                return false;
            }

            // The old dependency stops tracking this property and the new one starts, so only the
            // current target lists it.
            _dependency?.DependencyManager.Unregister(this);
            var oldValue = _dependency;
            _dependency = value;
            _dependency?.DependencyManager.Register(this);
            Owner.ModelManager.PublishPropertyChanged(Owner, _propertyName, oldValue, value, true);
            NotifyOwnerOnDependencyChanged();
            return true;
        }

        public bool SetAndNotify<T>(T value, Action<T, T> onChangedOldNew) where T : IDependency {
            if (EqualityComparer<T>.Default.Equals((T) _dependency, value)) {
                return false;
            }

            _dependency?.DependencyManager.Unregister(this);
            var oldValue = _dependency;
            _dependency = value;
            _dependency?.DependencyManager.Register(this);
            // The callback gets the old and new values after registration has moved and before
            // anything is published.
            onChangedOldNew((T) oldValue,
                value);
            Owner.ModelManager.PublishPropertyChanged(Owner, _propertyName, oldValue, value, true);
            NotifyOwnerOnDependencyChanged();
            return true;
        }

        /// <summary>
        /// Like SetAndNotify but publishes no property change. The owner and its dependees are
        /// still notified.
        /// </summary>
        public bool Set<T>(T value) where T : IDependency {
            if (EqualityComparer<T>.Default.Equals((T) _dependency, value)) {
                return false;
            }

            _dependency?.DependencyManager.Unregister(this);
            _dependency = value;
            _dependency?.DependencyManager.Register(this);
            NotifyOwnerOnDependencyChanged();
            return true;
        }

        /// <summary>
        /// Sets the reference from a key received in a property change, as Set does: a null key
        /// clears it, and a key that does not resolve leaves it unchanged.
        /// </summary>
        internal void SetFromKey<T>(object key) where T : Item, IDependency {
            if (key == null) {
                Set(default(T));
            } else if (Owner.ModelManager.TryResolve(key as BfKey, out T item)) {
                Set(item);
            }
        }

        /// <summary>
        /// The order is: the owner's hook, then the published dependency change, then the owner's
        /// dependees.
        /// </summary>
        internal void NotifyOwnerOnDependencyChanged() {
            Owner.OnDependencyChanged();
            Owner.ModelManager.PublishDependencyChanged(Owner);
            Owner.DependencyManager.NotifyDependeesOnChange();
        }


        /// <summary>
        /// With deleteOnRelease the owner is deleted and the field keeps its value. Otherwise the
        /// field is cleared and a change to null is published. Neither path calls
        /// NotifyOwnerOnDependencyChanged.
        /// </summary>
        public void Release() {
            _dependency?.DependencyManager.Unregister(this);
            if (_deleteOnRelease) {
                Owner.Delete();
            }
            else {
                var oldValue = _dependency;

                _dependency = null;
                Owner.ModelManager.PublishPropertyChanged(Owner, _propertyName, oldValue, null, true);
            }
        }

    }
}
