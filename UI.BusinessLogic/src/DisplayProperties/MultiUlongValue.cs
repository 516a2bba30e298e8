/*
 * Combines several UlongValue items into one editable property. The data source reports whether
 * their values differ. A user edit pushes this value into every item and bundles their commands
 * into one MultiPropertyPanelCommand. Tooltip, label, range and step come from the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.DisplayProperties
{
	/// <summary>
	/// Stores UInt64 values to be edited in the GUI.
	/// </summary>
	public class MultiUlongValue : UlongValue, UI.Interfaces.Managers.IMultiValue
	{
		/// <summary>
		/// Gets the panel.
		/// </summary>
		/// <value>The panel.</value>
		public Func<UI.Interfaces.IMultiPanel> Panel { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiUlongValue"/> class.
		/// </summary>
		/// <param name="facade">The facade.</param>
		/// <param name="valuesIn">The values in.</param>
		/// <param name="data">The data.</param>
		/// <param name="panel">The panel.</param>
		public MultiUlongValue (IFacade facade, IEnumerable<UlongValue> valuesIn, IEnumerable<object> data, Func<UI.Interfaces.IMultiPanel> panel)
			: base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false)
		{
			Panel = panel;
			// The items are read many times below, so a lazy sequence is turned into a list once.
			var values = valuesIn as IList<UlongValue> ?? valuesIn.ToList();

			OnUserChanged = ( ) =>
			{
				RepresentsDifferentValues = false;
				var commands = new List<ICommandBase>();
				foreach( var v in values )
				{
					// Each item takes this property's BuildingValue before its own OnUserChanged
					// builds a command from it.
					v.UpdateValue(BuildingValue);
					var c = v.OnUserChanged();

					if( c != null )
					{
						commands.Add( c );
					}
				}

				// Null when no item produced a command, so nothing runs; otherwise multi-edit
				// refreshes are suppressed before the combined command is built.
				if( !commands.Any( ) )
				{
					return null;
				}

				Panel( )
					.SuppressMultiEditRefreshes( );
				return new MultiPropertyPanelCommand( commands[0].Facade, commands, panel( ) );
			};


			var first = values.FirstOrDefault();

			ValidChange = ( newValue ) => first?.ValidChange?.Invoke( newValue );

			UlongValue tempValue;

			var dataSource = new Func<ulong?>( ( ) =>
			{
				var firstValue = first?.DataSource?.Invoke();

				// Exact comparison against the first item's value, so one differing value, or a
				// null where the first is set, marks the property as mixed.
				RepresentsDifferentValues = values.Any( p => p?.DataSource?.Invoke() != firstValue );

				EnabledCheck    = values.IsEnabled( );
				VisibilityCheck = values.IsVisible();

				return values.Select( v => v.DataSource?.Invoke() ).Define( v => v, true );
			} );

			DataSource = dataSource;

			// Needs at least one item; First throws on an empty list.
			tempValue  = values.First();

			Tooltip    = tempValue.Tooltip;
			Label      = tempValue.Label;
			MinValue   = values.Define( v => v.MinValue );
			MaxValue   = values.Define( v => v.MaxValue );
			StepSize   = values.Define( v => v.StepSize );
			IsReadOnly = values.Any( v => v.IsReadOnly );
		}
	}
}
