using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using GARSALIA.Core;
using Prism.Events;
using UI.Injection;
using UI.Interfaces;

namespace UI.BusinessLogic.ViewModels.Base
{
	/// <summary>
	/// Root of the business-logic objects: property-change notification, a once-only Dispose that
	/// runs OnDispose, and the application services every object reaches through statics. Each
	/// static is what the start hands in, or else what the container holds for it.
	/// </summary>
	public abstract class GarsaliaLightVmBase : INotifyPropertyChanged, IDisposable
	{
		private static IServiceLocator _injector;
		private static IAppProjectNotify _notifier;
		private static IEventAggregator _aggregator;
		private static IDispatcher _dispatcher;

		public static IServiceLocator Injector
		{
			get => _injector ?? IoC.Current?.Container;
			set => _injector = value;
		}

		public static IAppProjectNotify Notifier
		{
			get => _notifier ?? Injector?.GetInstance<IAppProjectNotify>();
			set => _notifier = value;
		}

		public static IEventAggregator Aggregator
		{
			get => _aggregator ?? Injector?.GetInstance<IEventAggregator>();
			set => _aggregator = value;
		}

		public static IDispatcher Dispatcher
		{
			get => _dispatcher ?? Injector?.GetInstance<IDispatcher>();
			set => _dispatcher = value;
		}

		protected volatile bool _disposed;

		/// <summary>While set, RaisePropertyChanged raises nothing (e.g. during teardown).</summary>
		protected bool _noPropChangedEvents;

		private readonly List<IDisposable> _cultureTokens = new List<IDisposable>();

		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (_noPropChangedEvents)
			{
				return;
			}
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Raises the change on the UI thread (here, when there is no dispatcher).</summary>
		public void RaisePropertyChangedOnUiThread([CallerMemberName] string propertyName = null)
		{
			var dispatcher = Dispatcher;
			if (dispatcher == null || dispatcher.CheckAccess())
			{
				RaisePropertyChanged(propertyName);
				return;
			}
			dispatcher.BeginInvoke(() => RaisePropertyChanged(propertyName));
		}

		public void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			var body = property.Body as MemberExpression ?? (property.Body as UnaryExpression)?.Operand as MemberExpression;
			RaisePropertyChanged(body?.Member.Name);
		}

		/// <summary>
		/// Runs onChanged whenever the culture changes (not in unit tests); the registration ends
		/// with Dispose.
		/// </summary>
		protected void ObserveCultureChanged(Action onChanged)
		{
			if (!Globals.InUnitTest)
			{
				_cultureTokens.Add(Globals.CultureChangedEvent.Register(CultureEvents.CultureChanged, _ => onChanged?.Invoke()));
			}
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			_cultureTokens.ForEach(t => t?.Dispose());
			_cultureTokens.Clear();
			OnDispose();
		}

		protected virtual void OnDispose()
		{
		}
	}
}
