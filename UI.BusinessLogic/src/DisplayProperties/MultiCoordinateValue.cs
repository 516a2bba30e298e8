/*
 * Merges several coordinate display properties into one editable X/Y/Z property for a
 * multi-selection. The constructor stores the members, takes the label and read-only state from
 * them, and installs two delegates. DataSource reads every member's vector, sets a per-axis
 * "different values" flag and builds a combined vector. OnUserChanged gathers each member's change
 * command into one MultiPropertyPanelCommand. The three text setters each parse one axis, write it
 * into this property and every member, then build and run that command. With no members the
 * constructor returns before installing any delegates, so the setters fall back to what the base
 * class provides.
 */
namespace UI.BusinessLogic.DisplayProperties
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;

    using UI.BusinessLogic.Commands;
    using UI.Interfaces;
    using UI.Interfaces.Commands.Base;
    using UI.Interfaces.Data;
    using UI.Interfaces.Managers;

    /// <summary>
    /// Class MultiCoordinateValue.
    /// Implements the <see cref="CoordinateValue" />
    /// </summary>
    /// <seealso cref="CoordinateValue" />
    public class MultiCoordinateValue : CoordinateValue, IMultiValue
    {
        /// <summary>
        /// Member properties, shared by the DataSource and OnUserChanged delegates and the three
        /// setters. The delegates read it on every call, so they see the members' current values
        /// rather than a snapshot.
        /// </summary>
        private IList<CoordinateValue> _values;

        public Func<IMultiPanel> Panel { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiCoordinateValue"/> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="valuesIn">The value in.</param>
        /// <param name="data">The data.</param>
        /// <param name="panel">The panel.</param>
        public MultiCoordinateValue(IFacade facade, IEnumerable<CoordinateValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel)
            : base(() => facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None, false)
        {
            this.Panel = panel;
            // A caller's list is reused as it is, not copied. Any other sequence is materialized
            // once so later passes do not re-run a lazy query.
            this._values = valuesIn as IList<CoordinateValue> ?? valuesIn.ToList();

            CoordinateValue first = this._values.FirstOrDefault();
            // Empty input stops here, leaving the label, read-only state and delegates as the base
            // constructor set them.
            if (first == null) return;

            Label = first.Label;

            // One read-only member makes the whole property read-only; with three members where
            // only one is read-only, editing is blocked for all.
            this._trueReadOnly = this._values.Any(v => v.IsReadOnly);
            this.IsReadOnly = this._trueReadOnly;

            Func<NVector> enter = () =>
            {
                // Flags are cleared on every read because they are recomputed from the members'
                // current vectors.
                RepresentsDifferentValuesX = RepresentsDifferentValuesY = RepresentsDifferentValuesZ = false;
                // When some members have no vector and others do, all three axes are marked as
                // differing; when every member has none, the flags stay false.
                if (this._values.Any(v => v.DataSource() == null))
                {
                    if (this._values.Any(v => v.DataSource() != null))
                    {
                        RepresentsDifferentValuesX = RepresentsDifferentValuesY = RepresentsDifferentValuesZ = true;
                    }
                }

                NVector firstValue = first.DataSource();
                // The first member decides whether anything is shown: if it has no vector, null is
                // returned whatever the others hold, but the flags set above are kept.
                if (firstValue == null) return null;

                double fx = firstValue.X;
                double fy = firstValue.Y;
                double fz = firstValue.Z;

                // Distinct exact component values per axis; the tolerance check below is kept
                // separate from these sets.
                HashSet<double> x = new HashSet<double>();
                HashSet<double> y = new HashSet<double>();
                HashSet<double> z = new HashSet<double>();

                foreach (CoordinateValue v in this._values)
                {
                    NVector value = v.DataSource();
                    if (value == null) continue;

                    double vx = value.X;
                    double vy = value.Y;
                    double vz = value.Z;

                    x.Add(vx);
                    y.Add(vy);
                    z.Add(vz);

                    // Once an axis is flagged it stays flagged, and each member is compared with
                    // the first within tolerance. With first X 10.0 and another member's X 12.0,
                    // only X is flagged if Y and Z agree.
                    if (!RepresentsDifferentValuesX)
                        RepresentsDifferentValuesX = !vx.IsEqualWithinTolerance(fx);
                    if (!RepresentsDifferentValuesY)
                        RepresentsDifferentValuesY = !vy.IsEqualWithinTolerance(fy);
                    if (!RepresentsDifferentValuesZ)
                        RepresentsDifferentValuesZ = !vz.IsEqualWithinTolerance(fz);
                }

                if (x.Any())
                {
                    // Copying the first vector keeps any other fields it carries; only x, y and z
                    // are replaced.
                    NVector n = firstValue.MakeCopy();

                    n.x = x.Define(d => d);
                    n.y = y.Define(d => d);
                    n.z = z.Define(d => d);
                    return n;
                }
                else
                    return null;
            };

            Func<ICommandBase> changed = () =>
            {
                var commands = new List<ICommandBase>();

                foreach (CoordinateValue p in this._values)
                {
                    // Each member builds its own change command; members that return null are left
                    // out.
                    ICommandBase c = p.OnUserChanged();
                    if (c != null)
                        commands.Add(c);
                }

                // No member produced a command, so nothing runs and the setters return early.
                if (!commands.Any()) return null;

                // Panel is a factory evaluated at call time. It is called before the combined
                // command is built.
                this.Panel().SuppressMultiEditRefreshes();
                // The facade is taken from the first collected command.
                return new MultiPropertyPanelCommand(commands[0].Facade, commands, this.Panel());
            };

            OnUserChanged = changed;

            // These checks come from MultiHelperMethods and re-read the members' states each time
            // they are evaluated.
            this.EnabledCheck = this._values.IsEnabled();
            this.VisibilityCheck = this._values.IsVisible();

            DataSource = enter;
        }

        public override string BindableText
        {
            get => base.BindableText;
            set
            {
                string error;
                var newValue = ArithmeticParser.ParseExpression(value, out error, UnitType.Length, DisplayFormatter.UnitsProfile, false);
                if (!newValue.HasValue)
                {
                    // Unparsed text is kept with its error, and nothing is written to the members.
                    _proposedValue1 = value;
                    DisplayValueIsInvalid = true;
                    InvalidValueText = error;
                    return;
                }

                // A null result from CheckForValidEntry ends the edit silently.
                DisplayCoordinate temp = CheckForValidEntry(newValue.Value, NVector.Component.X);
                if (temp == null) return;

                this.DisplayValue.Value.x = temp.Value.x;
                // Members get the new X before OnUserChanged runs, so their commands are built
                // after their display values change.
                this._values.ForEach(p => p.DisplayValue.Value.x = temp.Value.x);

                // After the write every member shares the entered X, so the axis no longer
                // differs.
                RepresentsDifferentValuesX = false;

                ICommandBase command = OnUserChanged();
                if (command == null) return;

                UpdateCommandDescriptionIfNeeded(command);
                command.Run();
            }
        }

        public override string BindableText2
        {
            get => base.BindableText2;
            set
            {
                string error;
                var newValue = ArithmeticParser.ParseExpression(value, out error, UnitType.Length, DisplayFormatter.UnitsProfile, false);
                if (!newValue.HasValue)
                {
                    _proposedValue2 = value;
                    DisplayValueIsInvalid2 = true;
                    InvalidValueText = error;
                    return;
                }

                // Same flow as the X setter, applied to the Y component and the second
                // invalid-value fields.
                DisplayCoordinate temp = CheckForValidEntry(newValue.Value, NVector.Component.Y);
                if (temp == null) return;

                this.DisplayValue.Value.y = temp.Value.y;
                this._values.ForEach(p => p.DisplayValue.Value.y = temp.Value.y);

                RepresentsDifferentValuesY = false;

                ICommandBase command = OnUserChanged();
                if (command == null) return;

                UpdateCommandDescriptionIfNeeded(command);
                command.Run();
            }
        }

        public override string BindableText3
        {
            get => base.BindableText3;
            set
            {
                string error;
                var newValue = ArithmeticParser.ParseExpression(value, out error, UnitType.Length, DisplayFormatter.UnitsProfile, false);
                if (!newValue.HasValue)
                {
                    _proposedValue3 = value;
                    DisplayValueIsInvalid3 = true;
                    InvalidValueText = error;
                    return;
                }

                // Same flow as the X setter, applied to the Z component and the third
                // invalid-value fields.
                DisplayCoordinate temp = CheckForValidEntry(newValue.Value, NVector.Component.Z);
                if (temp == null) return;

                this.DisplayValue.Value.z = temp.Value.z;
                this._values.ForEach(p => p.DisplayValue.Value.z = temp.Value.z);
                RepresentsDifferentValuesZ = false;

                ICommandBase command = OnUserChanged();
                if (command == null) return;

                UpdateCommandDescriptionIfNeeded(command);
                command.Run();
            }
        }
    }
}
