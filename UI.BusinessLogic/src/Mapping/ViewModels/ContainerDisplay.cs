/*
 * Represents one group in a tree of containers built from objects whose members carry
 * ContainerAttribute and PropertyAttribute. When several items are selected, containers for the
 * same group are merged as synced containers, and same-named properties as synced properties;
 * Cleanup then drops properties not found in every item. Settings come from each synced item's
 * ContainerDetail, read by reflection and combined, and visibility is recomputed on each read,
 * with changes relayed from an optional deferred source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using GARSALIA.Logging;

namespace UI.BusinessLogic.Mapping
{
	[DebuggerDisplay( "Self: {Definition.Self}; Parent: {Definition.Parent}; SyncedCount: {SyncedContainers.Count}" )]
	public class ContainerDisplay : GarsaliaLightVmBase    
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger( "ContainerDisplay" );
		private readonly object _item;
		private readonly PropertyInfo _propertyInfo;

		private readonly List<ContainerDisplay> _children = new List<ContainerDisplay>();
		private readonly List<ContainerDisplay> _syncedContainers = new List<ContainerDisplay>();
		protected readonly List<PropertyDisplay> _properties = new List<PropertyDisplay>();
		private ContainerDisplay _deferredDisplaySource;

		private IDisposable _token;
		public ContainerDisplay( object item, PropertyInfo info, ContainerAttribute definition )
		{
			_propertyInfo = info;
			_item = item;
			// A container is always the first of its own synced set, so Values includes its own
			// detail and SyncedContainers.Count starts at 1.
			_syncedContainers.Add( this );
			SyncedContainers = new ReadOnlyCollection<ContainerDisplay>( _syncedContainers );

			Definition = definition;
		}

		/// <summary>
		/// A fresh sorted copy on each read; equal Order values keep insertion order.
		/// </summary>
		public ReadOnlyCollection<ContainerDisplay> Children => new ReadOnlyCollection<ContainerDisplay>( _children.OrderBy( p => p.Definition.Order ).ToList() );
		public ContainerDisplay Parent { get; set; }
		public ReadOnlyCollection<ContainerDisplay> SyncedContainers { get; }

		/// <summary>
		/// True when there are no properties and every child, recursively, has no data.
		/// </summary>
		public bool NoData => !Properties.Any() && ( Children.Any() ? Children.All( c => c.NoData ) : true );

		/// <summary>
		/// Needs at least one detail, every detail flagged AlwaysShow, and some data.
		/// </summary>
		public bool AlwaysShow => Values.Any() ? Values.All( v => v.AlwaysShow ) && !NoData : false;
		public bool ShouldRender => AlwaysShow || !NoData;

		#region IContainerDisplay Implementation

		public ContainerAttribute Definition { get; }

		public bool ClipContent
		{
			// All over an empty sequence is true, so with no details this reports true; the setter
			// pushes the value to every synced detail.
			get => Values?.All( s => s?.ClipContent ?? false ) ?? false;
			set
			{
				foreach( var s in Values )
				{
					s.ClipContent = value;
				}
				RaisePropertyChanged();
			}
		}


		public bool IsExpanded
		{
			get => Values.All( s => s.IsExpanded );
			set
			{
				foreach( var c in Values )
				{
					c.IsExpanded = value;
				}
				RaisePropertyChanged();
			}
		}


		public string PreferedStyle => Values?.Define( s => s?.PreferedStyle );

		/// <summary>
		/// When Define over the header callbacks yields null, the translated localization key of
		/// the Self group is used.
		/// </summary>
		public string HeaderString => Values?.Define( s => s?.HeaderString?.Invoke() ) ?? Definition.Self.GetLocalizationKey().Translate();

		public bool IsVisible
		{
			get
			{
				// Checks run in order: a hidden deferred source hides this one, then AlwaysShow
				// wins, then only an explicit false from the detail callbacks hides it; otherwise
				// any visible property or child makes it visible.
				if (DeferredDisplaySource != null && !DeferredDisplaySource.IsVisible)
					return false;

				if( AlwaysShow )
					return true;

				var f = Values.Select( v => v.IsVisible?.Invoke() ).Define( s => s, true );
				if( f == false )
					return false;
				return Properties.Any( p => p.IsVisible ) || Children.Any( c => c.IsVisible );
			}
		}

		public ContainerDisplay DeferredDisplaySource
		{
			get => _deferredDisplaySource;
			set
			{
				// The old subscription is disposed first so only the current source relays
				// IsVisible changes; setting null just unsubscribes.
				_token?.Dispose();
				_deferredDisplaySource = value;

				if (_deferredDisplaySource != null)
				{
					_token = _deferredDisplaySource.ObservePropertyChanged().Where(p => p.EventArgs.PropertyName == nameof(IsVisible))
						.Subscribe(_ => RaisePropertyChanged(nameof(IsVisible)));
				}
			}
		}

		#endregion

		#region Container Convenience Functions

		/// <summary>
		/// Reads the member on each access, so replaced detail objects are picked up; null values
		/// and values that are not a ContainerDetail are skipped.
		/// </summary>
		public IEnumerable<ContainerDetail> Values => SyncedContainers
			.Select( s => s._propertyInfo.GetValue( s._item ) as ContainerDetail ).Where( s => s != null );


		#endregion

		public ReadOnlyCollection<PropertyDisplay> Properties => new ReadOnlyCollection<PropertyDisplay>( _properties.OrderBy( p => p.Attribute.Order ).ToList() );

		public virtual void InsertProperty( PropertyDisplay prop )
		{
			// Properties match on type and name; a match absorbs the newcomer as a synced
			// property, so only the first instance is stored and gets the callback.
			var existProp = _properties.FirstOrDefault( p => p.Property.PropertyType == prop.Property.PropertyType && p.Property.Name == prop.Property.Name );
			if( existProp != null )
			{
				existProp.AddSyncedProperty( prop );
				return;
			}
			prop.OnPreparedDataContextChanged( OnPropertyPreparedDataContextChanged );
			_properties.Add( prop );
		}
		protected virtual void OnPropertyPreparedDataContextChanged()
		{
			RaisePropertyChanged( nameof( HeaderString ) );
			RaisePropertyChanged( nameof( IsVisible ) );
		}
		/// <summary>
		/// requiredSyncedProperties is the number of selected items. Example: with 3 selected, a
		/// property synced from 2 is removed, and one synced from 4 is warned about and removed.
		/// </summary>
		public void Cleanup( int requiredSyncedProperties )
		{
			if( requiredSyncedProperties == 1 )
				return;

			foreach( var p in _properties.ToList() )
			{
				if( p.SyncedProperties.Count > requiredSyncedProperties )
				{
					logger.Warn( $"There are more properties synced of type '{p.Property.PropertyType.Name}' and name '{p.Property.Name}' under {Definition.Self} with parent {Definition.Parent} than there are items selected.  Perhaps you put the wrong Group on this property?? It will not show up in the properties panel as is..." );
				}
				if( p.SyncedProperties.Count != requiredSyncedProperties )
				{
					logger.Debug( $"Removed prop {p.Property.Name} or type {p.Property.PropertyType.Name} from group {Definition.Self} b/c it does not exist in all selected objects." );
					_properties.Remove( p );
				}
			}
			foreach( var c in _children.ToList() )
			{
				c.Cleanup( requiredSyncedProperties );
			}
		}

		public void AddSyncedContainer( ContainerDisplay container )
		{
			if( !_syncedContainers.Contains( container ) )
				_syncedContainers.Add( container );
		}

		public void AddChild( ContainerDisplay container )
		{
			if( !_children.Contains( container ) )
			{
				_children.Add( container );
				container.Parent = this;
			}
		}

		public virtual void UpdatePropertyValues()
		{
			foreach( var p in Properties )
			{
				p.ValueMayHaveChanged();
			}
			RaisePropertyChanged( nameof( IsVisible ) );
		}

		#region Equality
		/// <summary>
		/// Parents match when they are the same object or have equal definitions; shallow skips the
		/// child and property counts.
		/// </summary>
		public bool SimilarTo( ContainerDisplay second, bool shallow = false )
		{
			if( second == null )
				return false;
			return
				ClipContent == second.ClipContent &&
				HeaderString == second.HeaderString &&
				Definition.Equals( second.Definition ) &&
				( Parent == second.Parent || ( Parent?.Definition.Equals( second.Parent?.Definition ) ?? false ) ) &&
				( shallow || Children.Count == second.Children.Count ) &&
				( shallow || _properties.Count == second._properties.Count ) &&
				SyncedContainers.Count == second.SyncedContainers.Count &&
				PreferedStyle == second.PreferedStyle;
		}
		#endregion

		protected override void OnDispose()
		{
			foreach( var c in Children )
			{
				c.Dispose();
			}
			foreach( var c in SyncedContainers )
			{
				c.Dispose();
			}
			_token?.Dispose();
			base.OnDispose();
		}
	}
}
