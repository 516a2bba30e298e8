/*
 * Combines several UnitlessValue items into one editable property. An edit copies this display
 * value into every item and bundles their commands into one MultiPropertyPanelCommand. The data
 * source flags values that differ beyond tolerance. Tooltip, label and range come from the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.DisplayProperties
{
	/// <summary>
	/// This class stores and manipulates a unitless value shared by multiple entities in the instrument data model.
	/// </summary>
	public class MultiUnitlessValue : UnitlessValue, UI.Interfaces.Managers.IMultiValue
	{
		/// <summary>
		/// Gets the panel.
		/// </summary>
		/// <value>The panel.</value>
		public Func<IMultiPanel> Panel { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiUnitlessValue"/> class.
		/// </summary>
		/// <param name="facade">The facade.</param>
		/// <param name="valuesIn">The values in.</param>
		/// <param name="data">The data.</param>
		/// <param name="panel">The panel.</param>
		public MultiUnitlessValue (IFacade facade, IEnumerable<UnitlessValue> valuesIn, IEnumerable<object> data, Func<UI.Interfaces.IMultiPanel> panel)
			: base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false, -1)
		{
			Panel = panel;
			var values = valuesIn as IList<UnitlessValue> ?? valuesIn.ToList();

			OnUserChanged = ( ) =>
			{
				RepresentsDifferentValues = false;
				var commands = new List<ICommandBase>();
				foreach( var v in values )
				{
					// The item's own OnUserChanged builds its command from the value copied here.
					v.DisplayValue.Value = DisplayValue.Value;
					var c                = v.OnUserChanged();

					if( c != null )
					{
						commands.Add( c );
					}
				}

				if( !commands.Any( ) )
				{
					return null;
				}

				Panel( )
					.SuppressMultiEditRefreshes( );
				return new MultiPropertyPanelCommand( commands[0].Facade, commands, Panel( ) );
			};


			var first = values.FirstOrDefault();

			// With no items the constructor stops here, leaving the data source, ValidChange,
			// range and tooltip unset.
			if( first == null )
			{
				return;
			}

			var commandsWhenChanged = values.Select( v => v.CommandWhenChanged )
											.ToList( );

			// The combined CommandWhenChanged exists only if every item has one. Items whose
			// command returns null are dropped, and unlike OnUserChanged an empty list still
			// yields a command.
			if( commandsWhenChanged.All( c => c != null ) )
			{
				CommandWhenChanged = ( val ) =>
				{
					Panel( )
						.SuppressMultiEditRefreshes( );
					var commands = commandsWhenChanged.Select( c => c( val ) )
													  .Where( c => c != null )
													  .ToList( );
					return new MultiPropertyPanelCommand( facade, commands, Panel() );
				};
			}

			// Validation defers to the first item alone.
			ValidChange = ( newValue ) => first.ValidChange?.Invoke( newValue );

			var dataSource = new Func<double?>( ( ) =>
			{
				var firstValue = first.DataSource?.Invoke();

				// A null comparison result, as from an item without a DataSource, is not == false
				// and so is not counted as a difference.
				RepresentsDifferentValues = values.Any( p => p?.DataSource?.Invoke()
				                                               .IsEqualWithinTolerance( firstValue ) == false );

				EnabledCheck    = values.IsEnabled( );
				VisibilityCheck = values.IsVisible();

				return values.Select( v => v.DataSource?.Invoke() ).Define( v => v, true );
			} );

			DataSource = dataSource;

			var tempValue = values.First();

			Tooltip    = tempValue.Tooltip;
			Label      = tempValue.Label;
			// Read-only if any single item is.
			IsReadOnly = values.Any( v => v.IsReadOnly );

			MinValue   = values.Define( v => v.MinValue );
			MaxValue   = values.Define( v => v.MaxValue );
		}
	}
}
