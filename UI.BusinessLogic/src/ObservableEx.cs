/*
 * Wraps the property-changed, property-changing and collection-changed events of any object that
 * implements the matching interface as Rx observables. Callers can then filter and combine change
 * notifications with LINQ operators instead of attaching handlers by hand.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Runtime.Remoting.Contexts;

namespace UI.BusinessLogic
{
    public static class ObservableEx
    {
        public static IObservable<System.Reactive.EventPattern<PropertyChangedEventArgs>> ObservePropertyChanged<TArg>(this TArg instance)
            where TArg : INotifyPropertyChanged
        {
            // Each subscription attaches its own handler to the captured instance, and that
            // handler is removed when the subscription is disposed; nothing is attached until
            // someone subscribes.
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                ev => instance.PropertyChanged += ev,
                ev => instance.PropertyChanged -= ev
            );
        }

        public static IObservable<System.Reactive.EventPattern<PropertyChangingEventArgs>> ObservePropertyChanging<TArg>(this TArg instance)
            where TArg : INotifyPropertyChanging
        {
            return Observable.FromEventPattern<PropertyChangingEventHandler, PropertyChangingEventArgs>(
                ev => instance.PropertyChanging += ev,
                ev => instance.PropertyChanging -= ev
            );
        }

        public static IObservable<System.Reactive.EventPattern<NotifyCollectionChangedEventArgs>> ObserveCollectionChanged<TArg>(this TArg instance)
            where TArg : INotifyCollectionChanged
        {
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                ev => instance.CollectionChanged += ev,
                ev => instance.CollectionChanged -= ev
            );
        }
    }
}
