/*
 * Combines several length-vector properties into one editable vector, so a multi-selection panel
 * can show and change their X, Y and Z together. DataSource is a closure that reads every child's
 * vector on each call, sets a difference flag per component and builds one merged vector.
 * OnUserChanged gathers each child's command into one MultiPropertyPanelCommand. Each BindableText
 * setter parses one component and writes it into this value and every child's DisplayValue. It
 * then clears that component's flag and runs the combined command, so the children already hold
 * the new component when their commands are built.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
    public class MultiLengthVectorValue : LengthVectorValue, IMultiValue
    {
        /// <summary>
        /// Children edited together. The DataSource and OnUserChanged closures read this field on
        /// every call, so they see the list as it is at that moment.
        /// </summary>
        private IList<LengthVectorValue> _values;

        #region Properties

        public Func<IMultiPanel> Panel { get; }

        #endregion

        #region Constructor

        public MultiLengthVectorValue(IFacade facade, IEnumerable<LengthVectorValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel) :
            base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false)
        {
            Panel = panel;
            // An IList is kept as given. Any other sequence is materialised once, so the closures
            // don't enumerate it again on each refresh.
            _values = valuesIn as IList<LengthVectorValue> ?? valuesIn.ToList();
            var first = _values.FirstOrDefault();
            // With no children the constructor stops here. Label, read-only state, DataSource,
            // OnUserChanged and the enabled and visibility checks then keep what the base
            // constructor set.
            if (first == null)
            {
                return;
            }

            Label = first.Label;
            // A single read-only child makes the whole combined value read-only.
            _trueReadOnly = _values.Any(v => v.IsReadOnly);
            IsReadOnly = _trueReadOnly;

            Func<NVector> getSource = () =>
            {
                // The flags are reset on every read. If some children have no vector while others
                // do, all three are set true before the loop, and the loop never clears them.
                RepresentsDifferentValuesX = RepresentsDifferentValuesY = RepresentsDifferentValuesZ = false;
                if (_values.Any(v => v.DataSource() == null))
                {
                    if (_values.Any(v => v.DataSource() != null))
                    {
                        RepresentsDifferentValuesX = RepresentsDifferentValuesY = RepresentsDifferentValuesZ = true;
                    }
                }

                // Only the first child's vector is the reference. If it is null the result is
                // null, even when other children have vectors.
                var firstSource = first.DataSource();

                if (firstSource == null)
                {
                    return null;
                }

                var x = firstSource.X;
                var y = firstSource.Y;
                var z = firstSource.Z;
                // The sets gather the distinct values of each component. Example: sources (1,2,3)
                // and (1,5,3) give xSet {1}, ySet {2,5} and zSet {3}, and only
                // RepresentsDifferentValuesY ends true.
                var xSet = new HashSet<double>();
                var ySet = new HashSet<double>();
                var zSet = new HashSet<double>();
                foreach (var item in _values)
                {
                    var source = item.DataSource();
                    if (source == null)
                    {
                        continue;
                    }

                    var xTemp = source.X;
                    var yTemp = source.Y;
                    var zTemp = source.Z;
                    xSet.Add(xTemp);
                    ySet.Add(yTemp);
                    zSet.Add(zTemp);
                    // Once a flag is true it stays true for the rest of the loop. Each flag
                    // therefore means at least one child differs from the first in that component
                    // by more than 1e-14.
                    if (!RepresentsDifferentValuesX)
                    {
                        RepresentsDifferentValuesX = !xTemp.IsEqualWithinTolerance(x, 1e-14);
                    }

                    if (!RepresentsDifferentValuesY)
                    {
                        RepresentsDifferentValuesY = !yTemp.IsEqualWithinTolerance(y, 1e-14);
                    }

                    if (!RepresentsDifferentValuesZ)
                    {
                        RepresentsDifferentValuesZ = !zTemp.IsEqualWithinTolerance(z, 1e-14);
                    }
                }

                if (xSet.Any())
                {
                    // Components are assigned on the MakeCopy result rather than on firstSource.
                    // Each component comes from Define over that axis's set.
                    var source = firstSource.MakeCopy();
                    source.x = xSet.Define(x => x);
                    source.y = ySet.Define(y => y);
                    source.z = zSet.Define(z => z);
                    return source;
                }

                return null;
            };
            // Each child builds its own command from the DisplayValue the setters already wrote
            // into it. Children that return null are skipped.
            OnUserChanged = () =>
            {
                var list = new List<ICommandBase>();
                foreach (var v in _values)
                {
                    var command = v.OnUserChanged();
                    if (command != null)
                    {
                        list.Add(command);
                    }
                }

                // Returns null when no child produced a command, and the setters then run nothing.
                if (!list.Any())
                {
                    return null;
                }

                // Refreshes are suppressed before the combined command is built. The command takes
                // its facade from the first collected command.
                Panel().SuppressMultiEditRefreshes();
                return new Commands.MultiPropertyPanelCommand(list[0].Facade, list, Panel(), null);
            };
            // Enabled and visible state are derived from the children once, at construction.
            EnabledCheck = MultiHelperMethods.IsEnabled(_values);
            VisibilityCheck = MultiHelperMethods.IsVisible(_values);
            DataSource = getSource;
        }

        #endregion

        public override string BindableText
        {
            get => base.BindableText;
            set
            {
                // The text is parsed as a length expression in the current units profile. On
                // failure the raw text and the parser's message are kept, and the value is marked
                // invalid instead of being applied.
                var val = value.ParseExpression(out var invalidVal, UnitType.Length, DisplayFormatter.UnitsProfile, false);
                if (val == null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = invalidVal;
                    return;
                }

                // A null result from CheckForValidEntry abandons the edit before any child is
                // touched.
                var newVal = CheckForValidEntry(val.Value, NVector.Component.x);
                if (newVal == null)
                {
                    return;
                }

                // Only X is written, both here and in every child, so children that differ in Y or
                // Z still differ.
                DisplayValue.Value.x = newVal.Value.x;

                _values.ForEach(p =>
                {
                    p.DisplayValue.Value.x = newVal.Value.x;
                });
                // X now agrees across all children, so its flag is cleared before the command
                // runs. The next DataSource read recomputes it.
                RepresentsDifferentValuesX = false;
                var command = OnUserChanged();
                if (command == null)
                {
                    return;
                }

                UpdateCommandDescriptionIfNeeded(command);
                command.Run();
            }
        }

        public override string BindableText2
        {
            get => base.BindableText2;
            set
            {
                var val = value.ParseExpression(out var invalidVal, UnitType.Length, DisplayFormatter.UnitsProfile, false);
                if (val == null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = invalidVal;
                    return;
                }

                // The same steps as BindableText, for Y: parse, validate, write Y to this value
                // and each child, clear the Y flag, then run the command.
                var newVal = CheckForValidEntry(val.Value, NVector.Component.y);
                if (newVal == null)
                {
                    return;
                }

                DisplayValue.Value.y = newVal.Value.y;

                _values.ForEach(p =>
                {
                    p.DisplayValue.Value.y = newVal.Value.y;
                });
                RepresentsDifferentValuesY = false;
                var command = OnUserChanged();
                if (command == null)
                {
                    return;
                }

                UpdateCommandDescriptionIfNeeded(command);
                command.Run();
            }
        }

        public override string BindableText3
        {
            get => base.BindableText3;
            set
            {
                var val = value.ParseExpression(out var invalidVal, UnitType.Length, DisplayFormatter.UnitsProfile, false);
                if (val == null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = invalidVal;
                    return;
                }

                // The same steps again for Z, clearing RepresentsDifferentValuesZ once every child
                // holds the new Z.
                var newVal = CheckForValidEntry(val.Value, NVector.Component.z);
                if (newVal == null)
                {
                    return;
                }

                DisplayValue.Value.z = newVal.Value.z;
                _values.ForEach(p =>
                {
                    p.DisplayValue.Value.z = newVal.Value.z;
                });
                RepresentsDifferentValuesZ = false;
                var command = OnUserChanged();
                if (command == null)
                {
                    return;
                }

                UpdateCommandDescriptionIfNeeded(command);
                command.Run();
            }
        }
    }
}
