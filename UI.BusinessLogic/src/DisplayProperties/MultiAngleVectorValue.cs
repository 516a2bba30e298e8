/*
 * Combines several AngleVectorValue properties into one three-box angle vector for editing a
 * multiple selection. Its DataSource queries every wrapped value, sets a per-axis multiple-values
 * flag wherever a component differs from the first value's component, and builds the shown vector
 * from the gathered component sets. Each box's setter parses the typed angle and writes that
 * component directly into this property and every wrapped value. It then builds one
 * MultiPropertyPanelCommand from the wrapped values' OnUserChanged commands and runs it
 * immediately.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
    public class MultiAngleVectorValue : AngleVectorValue, IMultiValue
    {
        #region Fields

        private IList<AngleVectorValue> _values;

        #endregion

        #region Properties

        public Func<IMultiPanel> Panel { get; }

        #endregion

        #region Ctor & Dtor

        /// <summary>
        /// The base receives no label; the label is copied from the first wrapped value below.
        /// </summary>
        public MultiAngleVectorValue(IFacade facade, IEnumerable<AngleVectorValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel) : base(() => facade, null, DisplayPropertyTooltip.None)
        {
            Panel = panel;

            _values = (valuesIn as IList<AngleVectorValue>) ?? valuesIn.ToList();
            var firstValue = _values.FirstOrDefault();

            if (firstValue == null) return;

            Label = firstValue.Label;
            // The read-only state is fixed at construction: the property is read-only if any
            // wrapped value is.
            _trueReadOnly = _values.Any(v => v.IsReadOnly);
            IsReadOnly = _trueReadOnly;

            Func<NAngleVector> content = () =>
            {
                // The flags are recomputed from scratch on every read, so a selection that becomes
                // uniform drops its placeholders.
                RepresentsDifferentValuesX = RepresentsDifferentValuesY = RepresentsDifferentValuesZ = false;

                // A mix of null and non-null vectors marks every axis as differing, since a
                // missing vector has no components to compare. When every vector is null, nothing
                // is flagged and the check below returns null.
                if (_values.Any(v => v.DataSource.Invoke() == null))
                {
                    if (_values.Any(v => v.DataSource.Invoke() != null))
                        RepresentsDifferentValuesX = RepresentsDifferentValuesY = RepresentsDifferentValuesZ = true;
                }

                var value = firstValue.DataSource.Invoke();

                // The first wrapped value is the reference: if it has no vector, nothing is shown
                // even when the others have one.
                if (value == null) return null;

                var firstX = value.rX;
                var firstY = value.rY;
                var firstZ = value.rZ;
                var xSet = new HashSet<double>();
                var ySet = new HashSet<double>();
                var zSet = new HashSet<double>();

                foreach (var display in _values)
                {
                    var dispVal = display.DataSource.Invoke();
                    if (dispVal != null)
                    {
                        var dispX = dispVal.rX;
                        var dispY = dispVal.rY;
                        var dispZ = dispVal.rZ;
                        xSet.Add(dispX);
                        ySet.Add(dispY);
                        zSet.Add(dispZ);
                        // Once an axis is flagged it stays flagged. For example, X values 10, 20
                        // and 10 set the X flag at the second object, and the third cannot clear
                        // it.
                        if (!RepresentsDifferentValuesX)
                            RepresentsDifferentValuesX = !dispX.IsEqualWithinTolerance(firstX);
                        if (!RepresentsDifferentValuesY)
                            RepresentsDifferentValuesY = !dispY.IsEqualWithinTolerance(firstY);
                        if (!RepresentsDifferentValuesZ)
                            RepresentsDifferentValuesZ = !dispZ.IsEqualWithinTolerance(firstZ);
                    }
                }

                if (xSet.Any())
                {
                    var multiValue = value.MakeCopy();
                    // Each component is built from the set gathered over every non-null wrapped
                    // vector, not from the first vector alone.
                    multiValue.rX = xSet.Define(x => x);
                    multiValue.rY = ySet.Define(y => y);
                    multiValue.rZ = zSet.Define(z => z);

                    return multiValue;
                }

                return null;
            };

            // Unlike MultiAngleValue, this does not copy a value into the wrapped properties,
            // because the BindableText setters have already written the edited component into each
            // of them before calling it.
            OnUserChanged = () =>
            {
                var commands = new List<ICommandBase>();

                foreach (var display in _values)
                {
                    var command = display.OnUserChanged();
                    if (command != null)
                        commands.Add(command);
                }

                if (!commands.Any()) return null;

                Panel().SuppressMultiEditRefreshes();

                return new MultiPropertyPanelCommand(commands[0].Facade, commands, Panel());
            };

            EnabledCheck = _values.IsEnabled();
            VisibilityCheck = _values.IsVisible();

            DataSource = content;
        }

        public override string BindableText
        {
            // Reading uses the inherited getter, and only writing is replaced so that edits reach
            // every wrapped value.
            get { return base.BindableText; }
            set
            {
                // The text is parsed as an expression in the angle units of the display profile;
                // on failure, the typed text and the error are kept and the X box is marked
                // invalid.
                var parsedSum = ArithmeticParser.ParseExpression(value, out var errorText, UnitType.Angle, DisplayFormatter.UnitsProfile);

                if (parsedSum == null)
                {
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = errorText;
                    return;
                }

                // A null result ends the edit with no changes to any wrapped value.
                var newDisplayValue = CheckForValidEntry(parsedSum.Value, NAngleVector.Component.X);

                if (newDisplayValue == null)
                    return;

                // update all values to match what we've decided to do
                DisplayValue.Value.rX = newDisplayValue.Value.rX;
                // Only rX is overwritten, so each wrapped value keeps its own Y and Z. For
                // example, (10,20,30) and (40,50,60) with X typed as 5 become (5,20,30) and
                // (5,50,60).
                _values.ForEach(p => p.DisplayValue.Value.rX = newDisplayValue.Value.rX);
            
                // The X placeholder is dropped because every object now shares the typed value.
                RepresentsDifferentValuesX = false;

                var command = OnUserChanged();

                if (command == null)
                    return;

                // The command is described and run here directly, with no ValidChange check or
                // UpdateValue call on this path.
                UpdateCommandDescriptionIfNeeded(command);

                command.Run();
            }
        }

        public override string BindableText2
        {
            get { return base.BindableText2; }
            set
            {
                var parsedSum = ArithmeticParser.ParseExpression(value, out var errorText, UnitType.Angle, DisplayFormatter.UnitsProfile);

                if (parsedSum == null)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = errorText;
                    return;
                }

                var newDisplayValue = CheckForValidEntry(parsedSum.Value, NAngleVector.Component.Y);

                if (newDisplayValue == null)
                    return;

                // This is the same fan-out as the X box, applied to rY only.
                DisplayValue.Value.rY = newDisplayValue.Value.rY;
                _values.ForEach(p => p.DisplayValue.Value.rY = newDisplayValue.Value.rY);

                RepresentsDifferentValuesY = false;

                var command = OnUserChanged();

                if (command == null)
                    return;

                UpdateCommandDescriptionIfNeeded(command);

                command.Run();
            }
        }

        public override string BindableText3
        {
            get { return base.BindableText3; }
            set
            {
                var parsedSum = ArithmeticParser.ParseExpression(value, out var errorText, UnitType.Angle, DisplayFormatter.UnitsProfile);

                if (parsedSum == null)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = errorText;
                    return;
                }

                var newDisplayValue = CheckForValidEntry(parsedSum.Value, NAngleVector.Component.Z);

                if (newDisplayValue == null)
                    return;

                DisplayValue.Value.rZ = newDisplayValue.Value.rZ;
                _values.ForEach(p => p.DisplayValue.Value.rZ = newDisplayValue.Value.rZ);
            
                RepresentsDifferentValuesZ = false;

                var command = OnUserChanged();

                if (command == null)
                    return;

                UpdateCommandDescriptionIfNeeded(command);

                command.Run();
            }
        }
        #endregion
    }
}
