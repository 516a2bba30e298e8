using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.DisplayProperties
{
	/// <summary>
	/// This class represents a transform value property for multiple entities
	/// </summary>
	/// <seealso cref="TransformValue" />
	/// <seealso cref="UI.Interfaces.Managers.IMultiValue" />
	public class MultiTransformValue : TransformValue, UI.Interfaces.Managers.IMultiValue
	{
		#region Fields

		/// <summary>
		/// The values in
		/// </summary>
		private IList<TransformValue> _values;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Gets the panel.
		/// </summary>
		/// <value>The panel.</value>
		public Func<UI.Interfaces.IMultiPanel> Panel { get; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public override string BindableText
		{
			get => base.BindableText;
			set
			{
				// The text may be an arithmetic expression and is parsed as a length in the
				// current units profile.
				var parsedValue = ArithmeticParser.ParseExpression(value, out var invalidText, UnitType.Length, DisplayFormatter.UnitsProfile, false);

				// On a parse failure the raw text is kept as the proposed value so the field still
				// shows what was typed. The field is flagged invalid and nothing is changed on the
				// items.
				if (!parsedValue.HasValue)
				{
					_proposedValue1 = value;
					DisplayValueIsInvalid = true;
					InvalidValueText = invalidText;
					return;
				}

				// Returns null when the X translation is rejected, and then the items keep their
				// values.
				var displayValue = CheckForValidEntry(parsedValue.Value, true, NVector.Component.X, NAngleVector.Component.XYZ);

				if (displayValue == null)
				{
					// Invalid new value
					return;
				}

				// Assign new X because this is the right side of the pinwheel layout.
				var xExtens = displayValue.Value.GetTranslationX();

				// Only the X component is written, both to this value and to every item, so the
				// other five fields keep any per-item differences.
				DisplayValue.Value.SetTranslationX(xExtens);
				_values.ForEach(p => p.DisplayValue?.Value.SetTranslationX(xExtens));

				// All items now share X, so the mixed-value marker for this field is cleared
				// before the command is built.
				RepresentsDifferentValues = false;

				// Gathers one command per item into a single command; null means no item produced
				// a change.
				var command = OnUserChanged();
				if (command == null)
				{
					return;
				}

				UpdateCommandDescriptionIfNeeded(command);
				command.Run();
			}
		}

		/// <summary>
		/// Gets or sets the text2.
		/// </summary>
		/// <value>The text2.</value>
		public override string BindableText2
		{
			get => base.BindableText2;
			set
			{
				var parsedValue = ArithmeticParser.ParseExpression(value, out var invalidText, UnitType.Length, DisplayFormatter.UnitsProfile, false);

				if (!parsedValue.HasValue)
				{
					// Same parse-failure handling as the X field, on the second field's own
					// proposed text and invalid flag.
					_proposedValue2 = value;
					DisplayValueIsInvalid2 = true;
					InvalidValueText = invalidText;
					return;
				}

				var displayValue = CheckForValidEntry(parsedValue.Value, true, NVector.Component.Y, NAngleVector.Component.XYZ);

				if (displayValue == null)
				{
					// Invalid new value
					return;
				}

				// Assign new Y because this is the right side of the pinwheel layout.
				var yExtends = displayValue.Value.GetTranslationY();

				// Writes only Y, to this value and to each item, leaving the other components per
				// item.
				DisplayValue.Value.SetTranslationY(yExtends);
				_values.ForEach(p => p.DisplayValue?.Value.SetTranslationY(yExtends));

				RepresentsDifferentValues2 = false;
				var command = OnUserChanged();
				if (command == null)
				{
					return;
				}

				UpdateCommandDescriptionIfNeeded(command);
				command.Run();
			}
		}

		/// <summary>
		/// Label3 text
		/// </summary>
		/// <value>The text3.</value>
		public override string BindableText3
		{
			get => base.BindableText3;
			set
			{
				var parsedValue = ArithmeticParser.ParseExpression(value, out var invalidText, UnitType.Length, DisplayFormatter.UnitsProfile, false);

				if (!parsedValue.HasValue)
				{
					// Same parse-failure handling as the X field, on the third field's own
					// proposed text and invalid flag.
					_proposedValue3 = value;
					DisplayValueIsInvalid3 = true;
					InvalidValueText = invalidText;
					return;
				}

				var displayValue = CheckForValidEntry(parsedValue.Value, true, NVector.Component.Z, NAngleVector.Component.XYZ);

				if (displayValue == null)
				{
					// Invalid new value
					return;
				}

				// Assign new Z because this is the right side of the pinwheel layout.
				var zExtens = displayValue.Value.GetTranslationZ();

				// Writes only Z, to this value and to each item, leaving the other components per
				// item.
				DisplayValue.Value.SetTranslationZ(zExtens);
				_values.ForEach(p => p.DisplayValue?.Value.SetTranslationZ(zExtens));

				RepresentsDifferentValues3 = false;
				var command = OnUserChanged();
				if (command == null)
				{
					return;
				}

				UpdateCommandDescriptionIfNeeded(command);
				command.Run();
			}
		}

		/// <summary>
		/// Gets or sets the text4.
		/// </summary>
		/// <value>The text4.</value>
		public override string BindableText4
		{
			get => base.BindableText4;
			set
			{
				var parsedValue = ArithmeticParser.ParseExpression(value, out var invalidText, UnitType.Angle, DisplayFormatter.UnitsProfile, false);

				if (!parsedValue.HasValue)
				{
					_proposedValue4 = value;
					DisplayValueIsInvalid4 = true;
					InvalidValueText = invalidText;
					return;
				}

				// The entry is read as an angle in display units and converted to the stored unit
				// before it is checked against each item.
				var doubleVal = Converter.ToBuilding(new DisplayAngle(parsedValue.Value, DisplayFormatter));

				GARSALIA.Data.Metrology.DisplayTransform newValue;
				//check for valid entry for each one
				foreach (var t in _values)
				{
					// Each item checks the rotation X against its own transform, so every item
					// keeps its own translation and other rotations.
					newValue = t.CheckForValidEntry(doubleVal, false, NVector.Component.XYZ, NAngleVector.Component.X);

					// Null means this item already holds the new value, so it is skipped and the
					// other items still take it.
					if (newValue == null)
					{
						continue;
					}
					else
					{
						// Item values are written one by one in list order.
						t.DisplayValue.Value = newValue.Value;
					}
				}

				// This value is checked only after every item, and then it is applied through
				// UpdateValue. Null means every item already held the new value.
				newValue = CheckForValidEntry(doubleVal, false, NVector.Component.XYZ, NAngleVector.Component.X);
				if (newValue == null)
				{
					return;
				}
				RepresentsDifferentValues4 = false;
				UpdateValue(newValue, Converter.ToBuilding(newValue));
			}
		}

		/// <summary>
		/// Gets or sets the text5.
		/// </summary>
		/// <value>The text5.</value>
		public override string BindableText5
		{
			get => base.BindableText5;
			set
			{
				var parsedValue = ArithmeticParser.ParseExpression(value, out var invalidText, UnitType.Angle, DisplayFormatter.UnitsProfile, false);

				if (!parsedValue.HasValue)
				{
					_proposedValue5 = value;
					DisplayValueIsInvalid5 = true;
					InvalidValueText = invalidText;
					return;
				}

				// Angle entry converted to the stored unit, as for rotation X.
				var doubleVal = Converter.ToBuilding(new DisplayAngle(parsedValue.Value, DisplayFormatter));

				GARSALIA.Data.Metrology.DisplayTransform newValue;
				//check for valid entry for each one
				foreach (var t in _values)
				{
					// Per-item check of rotation Y; the same skip and in-order writes as
					// rotation X.
					newValue = t.CheckForValidEntry(doubleVal, false, NVector.Component.XYZ, NAngleVector.Component.Y);

					if (newValue == null)
					{
						continue;
					}
					else
					{
						t.DisplayValue.Value = newValue.Value;
					}
				}

				// This value is updated only after every item took the new rotation Y.
				newValue = CheckForValidEntry(doubleVal, false, NVector.Component.XYZ, NAngleVector.Component.Y);
				if (newValue == null)
				{
					return;
				}
				RepresentsDifferentValues5 = false;
				UpdateValue(newValue, Converter.ToBuilding(newValue));
			}
		}

		/// <summary>
		/// Gets or sets the text6.
		/// </summary>
		/// <value>The text6.</value>
		public override string BindableText6
		{
			get => base.BindableText6;
			set
			{
				var parsedValue = ArithmeticParser.ParseExpression(value, out var invalidText, UnitType.Angle, DisplayFormatter.UnitsProfile, false);

				if (!parsedValue.HasValue)
				{
					_proposedValue6 = value;
					DisplayValueIsInvalid6 = true;
					InvalidValueText = invalidText;
					return;
				}

				// Angle entry converted to the stored unit, as for rotation X.
				var doubleVal = Converter.ToBuilding(new DisplayAngle(parsedValue.Value, DisplayFormatter));

				GARSALIA.Data.Metrology.DisplayTransform newValue;
				//check for valid entry for each one
				foreach (var t in _values)
				{
					// Per-item check of rotation Z; the same skip and in-order writes as
					// rotation X.
					newValue = t.CheckForValidEntry(doubleVal, false, NVector.Component.XYZ, NAngleVector.Component.Z);

					if (newValue == null)
					{
						continue;
					}
					else
					{
						t.DisplayValue.Value = newValue.Value;
					}
				}

				// This value is updated only after every item took the new rotation Z.
				newValue = CheckForValidEntry(doubleVal, false, NVector.Component.XYZ, NAngleVector.Component.Z);
				if (newValue == null)
				{
					return;
				}
				RepresentsDifferentValues6 = false;
				UpdateValue(newValue, Converter.ToBuilding(newValue));
			}
		}
		#endregion Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiTransformValue"/> class.
		/// </summary>
		/// <param name="facade">The facade.</param>
		/// <param name="valuesIn">The values in.</param>
		/// <param name="data">The data.</param>
		/// <param name="panel">The panel.</param>
		public MultiTransformValue(IFacade facade, IEnumerable<TransformValue> valuesIn, IEnumerable<object> data,
		                           Func<UI.Interfaces.IMultiPanel> panel)
		    : base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false, false)
		{
			Panel = panel;
			// A list is reused if it is passed in, so later changes to that list are seen here.
			_values = valuesIn as IList<TransformValue> ?? valuesIn.ToList();

			var test = _values.FirstOrDefault();

			// With no items the constructor stops here, and DataSource, OnUserChanged and the
			// checks are left as the base set them.
			if (test == null)
			{
				return;
			}

			Label            = test.Label;
			// One read-only item makes the whole multi-edit read-only, and rotation is shown only
			// if every item shows it.
			_trueReadOnly    = _values.Any( v => v.IsReadOnly );
			ShowRotation     = _values.All( v => v.ShowRotation );
            IsReadOnly       = _trueReadOnly;
            // Each call to this source recomputes the six mixed-value flags as a side effect and
            // returns the combined transform.
            var dataSource   = new Func<NTransform> ( () =>
            {
                RepresentsDifferentValues  = false;
                RepresentsDifferentValues2 = false;
                RepresentsDifferentValues3 = false;
                RepresentsDifferentValues4 = false;
                RepresentsDifferentValues5 = false;
                RepresentsDifferentValues6 = false;

                // When some items have no transform and others do, all six fields are marked as
                // differing. When none have one, the flags stay false.
                if ( _values.Any( v => v.DataSource( ) == null ) )
                {
                    if ( _values.Any( v => v.DataSource( ) != null ) )
                    {
                        RepresentsDifferentValues = RepresentsDifferentValues2 =
                                                RepresentsDifferentValues3 =
                                                    RepresentsDifferentValues4 = RepresentsDifferentValues5 =
                                                        RepresentsDifferentValues6 = true;
                    }
                }

                // The reference for comparison is the first item that has a transform, not always
                // the first item.
                var firstValue    = _values.Select( v => v.DataSource?.Invoke( ) ).FirstOrDefault( d => d != null );
                var firstXyzTrans = firstValue?.GetTranslationX( );
                var firstXyzTrany = firstValue?.GetTranslationY( );
                var firstXyzTranz = firstValue?.GetTranslationZ( );
                var firstRotX     = firstValue?.GetRotation( )
                                             .rX;
                var firstRoty     = firstValue?.GetRotation( )
                                             .rY;
                var firstRotz     = firstValue?.GetRotation( )
                                             .rZ;
                // Sets keep only the distinct values per component; for example, X values 1, 1, 2
                // give {1, 2}.
                var listOfXTrans = new HashSet<double>( );
                var listOfYTrans = new HashSet<double>( );
                var listOfZTrans = new HashSet<double>( );

                var listOfRotX = new HashSet<double>( );
                var listOfRotY = new HashSet<double>( );
                var listOfRotZ = new HashSet<double>( );

                foreach ( var val in _values )
                {
                    var item      = val.DataSource( );
                    if( item != null )
                    {
						var xTrans = item.GetTranslationX();
						var yTrans = item.GetTranslationY();
						var zTrans = item.GetTranslationZ();

						var xRot = item.GetRotation()
									   .rX;
						var yRot = item.GetRotation()
									   .rY;
						var zRot = item.GetRotation()
									   .rZ;



						listOfXTrans.Add( xTrans );
						listOfYTrans.Add( yTrans );
						listOfZTrans.Add( zTrans );

						listOfRotX.Add( xRot );
						listOfRotY.Add( yRot );
						listOfRotZ.Add( zRot );

						// Set Flag to true if any values are different.
						if( !RepresentsDifferentValues )
						{
							RepresentsDifferentValues =
								!DoubleExtensionMethods.IsEqualWithinTolerance( xTrans, firstXyzTrans );
						}

						if( !RepresentsDifferentValues2 )
						{
							RepresentsDifferentValues2 =
								!DoubleExtensionMethods.IsEqualWithinTolerance( yTrans, firstXyzTrany );
						}

						if( !RepresentsDifferentValues3 )
						{
							RepresentsDifferentValues3 =
								!DoubleExtensionMethods.IsEqualWithinTolerance( zTrans, firstXyzTranz );
						}

						if( !RepresentsDifferentValues4 )
						{
							RepresentsDifferentValues4 = !DoubleExtensionMethods.IsEqualWithinTolerance( xRot, firstRotX );
						}

						if( !RepresentsDifferentValues5 )
						{
							RepresentsDifferentValues5 = !DoubleExtensionMethods.IsEqualWithinTolerance( yRot, firstRoty );
						}

						if( !RepresentsDifferentValues6 )
						{
							RepresentsDifferentValues6 = !DoubleExtensionMethods.IsEqualWithinTolerance( zRot, firstRotz );
						}
					}
                }

                // An empty set means no item had a transform, so null is returned.
                if( listOfXTrans
                   .Any( ) )
                {
                    // The combined result starts from firstValue's MakeCopy and then has each
                    // component replaced from its set of distinct values.
                    var dataItem = firstValue?.MakeCopy( );
					dataItem.SetTranslationX( listOfXTrans.Define( x => x ) );
                    dataItem.SetTranslationY( listOfYTrans.Define( y => y ) );
                    dataItem.SetTranslationZ( listOfZTrans.Define( z => z ) );

                    var rotations = dataItem.GetRotation( );
                    rotations.rX = listOfRotX.Define( rx => rx );
                    rotations.rY = listOfRotY.Define( ry => ry );
                    rotations.rZ = listOfRotZ.Define( rz => rz );

                    dataItem.SetRotation( rotations );

                    return dataItem;
                }

                return null;
            } );
            // Each item builds its own command. The panel's multi-edit refreshes are suppressed
            // before the combined command is created.
            OnUserChanged  = ( ) =>
            {
                var commands = new List<ICommandBase>( );
                foreach( var v in _values )
                {
                    var c = v.OnUserChanged( );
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
            EnabledCheck   = _values.IsEnabled( );
            VisibilityCheck  = _values.IsVisible();

			DataSource     = dataSource;

            // Calling DataSource here also sets the mixed-value flags for the first display.
            DisplayValue   = Converter.ToDisplay( DataSource( ) );
		}

		#endregion Constructors
	}
}
