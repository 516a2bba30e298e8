/*
 * Edits one tolerance for one or more items together, with each item's tolerance read through an
 * EditToleranceHelper. The four tolerance values are combined into a single ToleranceDouble, with
 * defaults filled in where a value comes back null. The lazily built editors read that combined
 * tolerance. Each user edit is applied to a copy of it, and the copy goes into a
 * SetMaxErrorOutOfToleranceCommand for every helper. ProcessorRefresh clears the cached tolerance
 * and re-announces the labels that depend on it. Subclasses only choose whether the editors hold
 * lengths or angles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.UI;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels
{
    /// <summary>
    /// Generic over the editor type, so the same logic serves the length and angle subclasses; the
    /// subclasses differ only in Factory.
    /// </summary>
    public abstract class EditToleranceDoubleViewModel<TProperty> : RefreshableVmBase, IEditToleranceDoubleViewModel
        where TProperty : IDoubleBasedValue<double, double?>
    {
        protected readonly IFacade _facade;
        private BoolValue _useHighTolerance;
        private BoolValue _useLowTolerance;
        private TProperty _highTolerance;
        private TProperty _lowTolerance;
        private TProperty _symmetricValue;

        /// <summary>
        /// Fixed at construction: false as soon as any helper's tolerance is a
        /// ToleranceDoubleHighOnly. From then on it sets the low default, clamps the low value and
        /// sets the editors' minimums.
        /// </summary>
        private readonly bool _allowLowTolerance;
        /// <summary>
        /// Cache that Tolerance prefers when set; ProcessorRefresh resets it to null so the next
        /// read recomputes from the helpers.
        /// </summary>
        private ToleranceDouble _tolerance;

        protected abstract TProperty Factory(Func<string> label, bool isReadOnly);
        public List<EditToleranceHelper> EditToleranceHelpers { get; }

        /// <summary>
        /// Rebuilt on every read from each helper's GetTolerance, so it reflects the items' current
        /// state rather than a snapshot.
        /// </summary>
        private List<ToleranceDouble> Tolerances
            => EditToleranceHelpers.Select(eth => eth.GetTolerance).ToList();

        public EditToleranceDoubleViewModel(IFacade facade,
                                            List<EditToleranceHelper> editToleranceHelpers)
        {
            _facade = facade;
            EditToleranceHelpers = editToleranceHelpers;
            _allowLowTolerance = Tolerances.All(tol => !(tol is ToleranceDoubleHighOnly));
        }

        /// <summary>
        /// Each value is reduced across all items by Define. The result is true when any of the
        /// four reduced values is null.
        /// </summary>
        private bool MergedToleranceResults(
            List<ToleranceDouble> tolerances,
            out double? highTol,
            out double? lowTol,
            out bool? useHigh,
            out bool? useLow)
        {
            highTol = tolerances.Define(t => t?.HighTol, false);
            lowTol = tolerances.Define(t => t?.LowTol, false);
            useHigh = tolerances.Define(t => t?.UseHigh, false);
            useLow = tolerances.Define(t => t?.UseLow, false);

            return !highTol.HasValue || !lowTol.HasValue || !useHigh.HasValue || !useLow.HasValue;
        }

        /// <summary>
        /// Combines the items' tolerances into one, replacing null values with defaults: high 1.0,
        /// low -1.0 (or 0.0 when low tolerances are not allowed), and both use flags true. The
        /// second element is the flag from MergedToleranceResults.
        /// </summary>
        public (ToleranceDouble Tolerance, bool AreValuesFriendlyTogether)
            GetToleranceFromTolerances()
        {
            var tols = Tolerances;
            var lowDefaultDenominate = _allowLowTolerance ? -1.0 : 0.0;
            var abnormal = MergedToleranceResults(tols, out double? nullableHigh, out double? nullableLow,
                                                  out bool? nullableUseHigh, out bool? nullableUseLow);
            var high = nullableHigh ?? 1.0;
            var low = nullableLow ?? lowDefaultDenominate;
            var useHigh = nullableUseHigh ?? true;
            var useLow = nullableUseLow ?? true;

            // Example: with a high-only item and a merged low of -0.5, low becomes 0, matching the
            // 0.0 minimum the editors get.
            if (!_allowLowTolerance && low < 0.0)
            {
                low = 0;
            }

            // The result keeps the high-only type whenever any item has it, so the commands built
            // from it carry that type on.
            var anyHighOnly = tols.Any(t => t is ToleranceDoubleHighOnly);

            return anyHighOnly
                       ? (new ToleranceDoubleHighOnly()
                          {
                              HighTol = high,
                              LowTol = low,
                              UseHigh = useHigh,
                              UseLow = useLow
                          }, abnormal)
                       : (new ToleranceDouble()
                          {
                              HighTol = high,
                              LowTol = low,
                              UseHigh = useHigh,
                              UseLow = useLow
                          }, abnormal);
        }

        public ToleranceDouble Tolerance
            => _tolerance ?? GetToleranceFromTolerances().Tolerance;

        public ToleranceDouble ModifyToleranceDouble(Action<ToleranceDouble> tolDouble)
        {
            // Edits go to the copy from MakeCopy, so the combined tolerance that the editors read
            // is not changed before the command runs.
            var newTol = Tolerance.MakeCopy();

            tolDouble(newTol);

            return newTol;
        }

        public ICommandBase GetSetToleranceCommand(ToleranceDouble newTol)
        {
            // Copied again so the command does not share the instance the caller built.
            var tolCloned = newTol.MakeCopy();

            return new SetMaxErrorOutOfToleranceCommand(_facade, EditToleranceHelpers, tolCloned, true);
        }

        public bool AllowLowTolerances => _allowLowTolerance;

        [Refreshable]
        public IDoubleBasedValue<double, double?> HighTolerance
        {
            get
            {
                if (_highTolerance == null)
                {
                    // Built on first read and then reused, so the DataSource, command and enable
                    // check are attached only once.
                    _highTolerance = Factory(() => Strings.Set_High_Tolerance, false);
                    _highTolerance.DataSource = () => Tolerance.HighTol;
                    // A new high value becomes a copy of the combined tolerance with only HighTol
                    // replaced, so the other three fields keep their current combined values.
                    _highTolerance.CommandWhenChanged = val => GetSetToleranceCommand(ModifyToleranceDouble(tolVal => { tolVal.HighTol = val; }));
                    // Negative values are allowed only when low tolerances are allowed; otherwise
                    // the minimum is 0.
                    _highTolerance.MinValue = _allowLowTolerance ? double.MinValue : 0.0;
                    _highTolerance.EnabledCheck = () => Tolerance.UseHigh;
                }

                return _highTolerance;
            }
        }

        [Refreshable]
        public IDoubleBasedValue<double, double?> LowTolerance
        {
            get
            {
                if (_lowTolerance == null)
                {
                    _lowTolerance = Factory(() => Strings.Set_Low_Tolerance, false);
                    _lowTolerance.DataSource = () => Tolerance.LowTol;
                    // As for the high editor, only LowTol is replaced in the copy.
                    _lowTolerance.CommandWhenChanged = val => GetSetToleranceCommand(ModifyToleranceDouble(tolVal => { tolVal.LowTol = val; }));
                    _lowTolerance.MinValue = _allowLowTolerance ? double.MinValue : 0.0;
                    _lowTolerance.EnabledCheck = () => Tolerance.UseLow;
                }
                return _lowTolerance;
            }
        }

        public TProperty SymmetricValue
        {
            get
            {
                if (_symmetricValue == null)
                {
                    // Has no label, and its DataSource returns null, so it shows nothing of its
                    // own until the user types. It is not marked Refreshable.
                    _symmetricValue = Factory(null, false);
                    _symmetricValue.DataSource = () => null;
                    _symmetricValue.OnUserChanged = GetSetSymmetricCommand;
                }

                return _symmetricValue;
            }
        }

        public ICommandBase GetSetSymmetricCommand()
        {
            // Reads the field, so SymmetricValue must have been read first. The sign is dropped:
            // typing 0.2 or -0.2 gives high 0.2 and low -0.2, with both flags turned on.
            var value = Math.Abs(_symmetricValue.BuildingValue);
            return GetSetToleranceCommand(new ToleranceDouble()
            {
                HighTol = value,
                LowTol = -1 * value,
                UseHigh = true,
                UseLow = true
            });
        }

        public IViewBoss GetEditToleranceDialog => new EditToleranceDialogViewModel(_facade, this);

        [Refreshable]
        public BoolValue UseHighTolerance
        {
            get
            {
                if (_useHighTolerance == null)
                {
                    _useHighTolerance = new BoolValue(() => Strings.Use_High_Tolerance);
                    _useHighTolerance.DataSource = () => Tolerance.UseHigh;
                    _useHighTolerance.CommandWhenChanged =
                        val => GetSetToleranceCommand(ModifyToleranceDouble(tolVal => { tolVal.UseHigh = val; }));
                }
                return _useHighTolerance;
            }
        }

        [Refreshable]
        public BoolValue UseLowTolerance
        {
            get
            {
                if (_useLowTolerance == null)
                {
                    _useLowTolerance = new BoolValue(() => Strings.Use_Low_Tolerance);
                    _useLowTolerance.DataSource = () => Tolerance.UseLow;
                    _useLowTolerance.CommandWhenChanged =
                        val => GetSetToleranceCommand(ModifyToleranceDouble(tolVal => { tolVal.UseLow = val; }));
                }
                return _useLowTolerance;
            }
        }

        public string ToleranceLabel
        {
            get
            {
                // Recomputes the combined tolerance instead of using Tolerance, because the second
                // flag is also needed. Reading HighTolerance and LowTolerance here creates those
                // editors if they do not exist yet.
                var tolResults = GetToleranceFromTolerances();
                var tol = tolResults.Tolerance;
                var toleranceString =
                    ToleranceHelper.GetToleranceString(tol.UseHigh, tol.UseLow,
                                                               HighTolerance.BindableText, LowTolerance.BindableText,
                                                               HighTolerance.DataSource?.Invoke(), LowTolerance.DataSource?.Invoke(),
                                                               _allowLowTolerance, tolResults.AreValuesFriendlyTogether);

                return toleranceString;
            }
        }

        /// <summary>
        /// Enabled only while the symmetric editor holds non-blank text that it does not mark as
        /// invalid.
        /// </summary>
        public bool IsSetSymmetricEnabled =>
            !string.IsNullOrWhiteSpace(SymmetricValue.BindableText) && !SymmetricValue.DisplayValueIsInvalid;

        public override void ProcessorRefresh()
        {
            // Cleared before the base refresh, so anything the refresh reads is recomputed from
            // the helpers.
            _tolerance = null;

            base.ProcessorRefresh();

            // These two properties are computed and not marked Refreshable, so they are announced
            // by hand after the base refresh.
            RaisePropertyChanged(nameof(IsSetSymmetricEnabled));
            RaisePropertyChanged(nameof(ToleranceLabel));
        }
    }

    public class EditLengthToleranceDoubleViewModel : EditToleranceDoubleViewModel<LengthValue>
    {
        public EditLengthToleranceDoubleViewModel(IFacade facade,
                                                  List<EditToleranceHelper> multiEditTolerances) :
            base(facade, multiEditTolerances)
        {
        }

        /// <summary>
        /// Wraps the single helper in a list through YieldList, so one item takes the same path as
        /// several.
        /// </summary>
        public EditLengthToleranceDoubleViewModel(IFacade facade,
                                                  EditToleranceHelper editToleranceHelper) :
            this(facade, editToleranceHelper.YieldList())
        {
        }

        protected override LengthValue Factory(Func<string> label, bool isReadOnly)
        {
            return new LengthValue(() => _facade, label, DisplayPropertyTooltip.None, isReadOnly);
        }
    }

    public class EditAngleToleranceDoubleViewModel : EditToleranceDoubleViewModel<AngleValue>
    {
        public EditAngleToleranceDoubleViewModel(IFacade facade,
                                                  List<EditToleranceHelper> multiEditTolerances) :
            base(facade, multiEditTolerances)
        {
        }

        public EditAngleToleranceDoubleViewModel(IFacade facade,
                                                  EditToleranceHelper editToleranceHelper) :
            this(facade, editToleranceHelper.YieldList())
        {
        }

        protected override AngleValue Factory(Func<string> label, bool isReadOnly)
        {
            return new AngleValue(() => _facade, label, DisplayPropertyTooltip.None, isReadOnly);
        }
    }
}
