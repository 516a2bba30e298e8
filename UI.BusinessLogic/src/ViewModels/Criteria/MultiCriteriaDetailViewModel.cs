/*
 * Shows several per-item criteria detail view models as one combined row, and implements the same
 * detail interface so it can stand in for a single item. Each bindable value is built on first
 * read, by handing the matching value of every source item to the abstract Factory or to a Multi*
 * wrapper, and is then cached. Edits go back through commands or callbacks that cover every source
 * item, and then ask the facade for a refresh. Values computed on each read are re-announced in
 * ProcessorRefresh. Two instances are equal when their source detail sets match.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    [DebuggerDisplay("Tag={Tag}")]
    public abstract class MultiCriteriaDetailViewModel<TProperty, TDisplay> : RefreshableVmBase, IMultiCriteriaDetail
        where TProperty : DoubleBasedValue<double, double?, TDisplay> where TDisplay : DisplayTypeBase
    {
        /// <summary>
        /// Handed to every wrapper and command built here, and used to ask for a refresh after the
        /// user changes something.
        /// </summary>
        protected readonly IFacade _facade;

        BoolValue _activeDisplay;

        TextValue _name;
        /// <summary>
        /// The order matters: Tag, the editor choice and the criteria match all read the first
        /// item, so an empty list makes those members throw.
        /// </summary>
        public List<CriteriaDetailViewModel<TProperty, TDisplay>> SourceItems { get; }

        /// <summary>
        /// Builds a new filtered list on every read, so callers should hold on to the result rather
        /// than read it again inside loops.
        /// </summary>
        public List<ICriteriaDetail> SourceCritDetails => SourceItems.OfType<ICriteriaDetail>().ToList();

        protected TProperty _nominal;
        protected BoolValue _nominalOverridden;
        protected TProperty _actual;
        protected TProperty _delta;
        protected TProperty _lowTol;
        protected TProperty _highTol;
        protected TProperty _amtOut;

        MultiBoolValue _useLowTol;
        MultiBoolValue _useHighTol;


        public MultiCriteriaDetailViewModel(IFacade facade, List<CriteriaDetailViewModel<TProperty, TDisplay>> sourceItems)
        {
            SourceItems = sourceItems;
            _facade = facade;
        }

        public bool Active
        {
            get { return SourceItems.Define(s => s.Active); }
            set
            {
                // The combined Active value can only be read; any write throws.
                throw new NotImplementedException("This property setter should not be used by multi..");
            }
        }

        public TolerancedCriteriaDouble Criteria
        {
            // Gives null when there are no source items, instead of throwing as Tag does.
            get { return SourceItems.FirstOrDefault()?.Criteria; }
            set
            {
                throw new NotImplementedException();
            }
        }

        public GARSALIA.Data.Metrology.Criteria.Type Tag => SourceItems[0].Tag;

        [Refreshable]
        public BoolValue ActiveDisplay
        {
            get
            {
                if (_activeDisplay == null)
                {
                    // Created once and cached, so the CommandWhenChanged assignment below runs
                    // only once for this wrapper.
                    _activeDisplay = new MultiBoolValue(_facade, SourceItems.Select(s => s.ActiveDisplay), SourceItems,
                        () => _facade.CriteriaPanelViewModel);
                    // Passes this combined view model rather than each item, so a single command
                    // covers every source item.
                    _activeDisplay.CommandWhenChanged = val => SetCriteriaActiveCommand.GetSetActiveCommand(_facade, this, val);
                }
                return _activeDisplay;
            }
        }

        [Refreshable]
        public TextValue Name
        {
            get { return _name ?? (_name = new MultiTextValue(_facade, SourceItems.Select(s => s.Name), SourceItems, () => _facade.CriteriaPanelViewModel)); }
        }

        [Refreshable]
        public TProperty Nominal
        {
            get
            {
                if (_nominal == null)
                {
                    _nominal = Factory(SourceItems.Select(s => s.Nominal));
                    _nominal.CommandWhenChanged = val =>
                    {
                        // Gathers the override payloads of every source item, then stamps the one
                        // new value on all of them, so one edit sets every nominal to the same
                        // number.
                        var payloads = GetCriteriaNominalPayloads(true);
                        payloads.ForEach(pl => pl.NewValue = val);
                        return new SetCriteriaNominalCommand(_facade, payloads);
                    };

                    // Uses the highest of the source minimums so that an accepted value suits
                    // every item: minimums 0 and 5 give 5, which blocks 3, a value the second item
                    // would reject.
                    _nominal.MinValue = SourceItems.Max(si => si.Nominal.MinValue);
                }

                return _nominal;
            }
        }

        [Refreshable]
        public BoolValue NominalOverridden
        {
            get
            {
                if (_nominalOverridden == null)
                {
                    _nominalOverridden = new MultiBoolValue(_facade, SourceItems.Select(i => i.NominalOverridden), SourceItems,
                        () => _facade.CriteriaPanelViewModel);

                    // Toggling override is turned into one command built against this combined
                    // object.
                    _nominalOverridden.CommandWhenChanged = newVal => SetCriteriaNominalCommand.GetOverrideNominalCommand(_facade, this, newVal);
                }
                return _nominalOverridden;
            }
        }

        public Func<bool, List<SetCriteriaNominalPayload>> GetCriteriaNominalPayloads
        {
            get
            {
                // Flattens the payloads of every source item, in SourceItems order, into one list.
                return newVal => SourceItems.SelectMany(si => si.GetCriteriaNominalPayloads(newVal)).ToList();
            }
        }

        [Refreshable]
        public TProperty Actual => _actual ?? (_actual = Factory(SourceItems.Select(s => s.Actual)));


        [Refreshable]
        public TProperty Delta
        {
            get
            {
                if (_delta == null)
                {
                    _delta = Factory(SourceItems.Select(s => s.Delta));
                    // The combined delta shows when at least one source delta is visible, rather
                    // than only when all of them are.
                    _delta.VisibilityCheck = () => SourceItems.Any(s => s.Delta.VisibilityCheck());
                }

                return _delta;
            }
        }

        public virtual string ToleranceString
        {
            get
            {
                // Text that is empty or only spaces becomes null, so the helper sees "no text"
                // instead of blank strings.
                string lowTolString = LowTol.BindableText;
                if (string.IsNullOrWhiteSpace(lowTolString))
                    lowTolString = null;

                string highTolString = HighTol.BindableText;
                if (string.IsNullOrWhiteSpace(highTolString))
                    highTolString = null;

                var toString = ToleranceHelper.GetToleranceString(
                    UseHighTol.BuildingValue,
                    UseLowTol.BuildingValue,
                    highTolString,
                    lowTolString,
                    HighTol.BuildingValue,
                    LowTol.BuildingValue,
                    GARSALIA.Data.Metrology.Criteria.AllowLowTolerance(Tag),
                    HighTol.RepresentsDifferentValues ||
                    LowTol.RepresentsDifferentValues);

                return toString ;
            }
        }


        [Refreshable]
        public TProperty LowTol => _lowTol ?? (_lowTol = Factory(SourceItems.Select(s => s.LowTol)));

        [Refreshable]
        public TProperty HighTol => _highTol ?? (_highTol = Factory(SourceItems.Select(s => s.HighTol)));

        public virtual IViewBoss GetEditorDialog
        {
            get
            {
                IViewBoss viewBoss = null;
                // Builds one tolerance helper for each source detail; the direct cast throws
                // InvalidCastException if a source toy is not a toleranced criteria set.
                List<EditToleranceHelper> editToleranceHelpers = SourceCritDetails.Select(crit => EditToleranceHelper.GetCriteriaEditToleranceHelper((ITolerancedCriteriaSet)crit.CriteriaSourceViewModel.GetToy(), crit.Tag)).ToList();

                // Only the first item's HighTol type picks the editor: a LengthValue opens the
                // length editor, and any other type falls through to the angle editor.
                if (SourceItems[0].HighTol is LengthValue)
                {
                    EditLengthToleranceDoubleViewModel editLengthToleranceDouble = new EditLengthToleranceDoubleViewModel(_facade, editToleranceHelpers);
                    viewBoss = editLengthToleranceDouble.GetEditToleranceDialog;
                }
                else
                {
                    EditAngleToleranceDoubleViewModel editAngleToleranceDoubleViewModel = new EditAngleToleranceDoubleViewModel(_facade, editToleranceHelpers);
                    viewBoss = editAngleToleranceDoubleViewModel.GetEditToleranceDialog;
                }

                return viewBoss;
            }
        }


        public int CurrentIndex
        {
            // Reading combines the indices through Define, while writing below pushes the same
            // index to every source item.
            get { return SourceCritDetails.Define(s => s.CurrentIndex); }
            set
            {
                SourceItems.ForEach(s => s.CurrentIndex = value);
            }
        }

        public bool DoesThisWrappedItemMatchThisCriteria(TolerancedCriteriaDouble tolerancedCriteria,
            int startingIndex)
        {
            // Only the first source detail is asked, so the answer assumes all items agree; an
            // empty list throws here.
            return SourceCritDetails.First().DoesThisWrappedItemMatchThisCriteria(tolerancedCriteria, startingIndex);
        }

        public List<(ITolerancedCriteriaSet, GARSALIA.Data.Metrology.Criteria.Type)> GetCriteriaInfo =>
            SourceCritDetails.SelectMany(c => c.GetCriteriaInfo).ToList();

        /// <summary>
        /// Each read creates a new command; the refresh request runs only after the awaited dialog
        /// finishes, so values edited in the dialog get picked up.
        /// </summary>
        public ICommand SetCriteriaTolerance => new DelegateCommand(async () =>
        {
            await GetEditorDialog.Show();
            _facade.RequestRefresh(this);
        });

        [Refreshable]
        public TProperty AmtOut => _amtOut ?? (_amtOut = Factory(SourceItems.Select(s => s.AmtOut)));

        /// <summary>
        /// Subclasses combine the same property from every source item into one value of the
        /// concrete property type; every cached property above depends on it.
        /// </summary>
        protected abstract TProperty Factory(IEnumerable<TProperty> items);
        protected abstract double? GetValue(TDisplay display);
        protected abstract string GetDisplayValue(TDisplay display);

        public CriteriaDeviationState CriteriaDeviationState
        {
            get
            {
                // Merges the states by priority: OutOfTolerance beats InToleranceWarning, which beats
                // InTolerance, which beats NoValue. One out-of-tolerance item marks the whole
                // row. An empty list gives NoValue.
                var states = SourceItems.Select(si => si.CriteriaDeviationState).ToList();
                if (states.Any(s => s == CriteriaDeviationState.OutOfTolerance))
                    return CriteriaDeviationState.OutOfTolerance;

                if (states.Any(s => s == CriteriaDeviationState.InToleranceWarning))
                    return CriteriaDeviationState.InToleranceWarning;

                if (states.Any(s => s == CriteriaDeviationState.InTolerance))
                    return CriteriaDeviationState.InTolerance;

                return CriteriaDeviationState.NoValue;
            }
        }

        public bool IsDeviationVisible
        {
            // Visible as soon as any single source item shows its deviation.
            get { return SourceItems.Any(si => si.IsDeviationVisible); }
        }

        /// <summary>
        /// A combined row has no single source toy.
        /// </summary>
        public IToyViewModel CriteriaSourceViewModel => null;

        public bool ItemNameColumnVisible
        {
            // Always hidden for the combined row; writes are ignored.
            get { return false; }
            set { }
        }

        [Refreshable]
        public MultiBoolValue UseLowTol
        {
            get
            {
                if (_useLowTol == null)
                {
                    _useLowTol = new MultiBoolValue(_facade, SourceItems.Select(s => s.UseLowTol), SourceItems, () => _facade.CriteriaPanelViewModel);
                    // Keeps the wrapper's own callback so the replacement below can run it first,
                    // return its command unchanged, and only then ask for a refresh.
                    var action = _useLowTol.OnUserChanged;
                    _useLowTol.OnUserChanged = () =>
                    {
                        var commandBase = action();
                        _facade.RequestRefresh(this);
                        return commandBase;
                    };
                }

                return _useLowTol;
            }
        }
        [Refreshable]
        public MultiBoolValue UseHighTol
        {
            get
            {
                if (_useHighTol == null)
                {
                    // Same wrapping as UseLowTol: the original callback runs first, then a refresh
                    // is requested so that ToleranceString follows the new flag.
                    _useHighTol = new MultiBoolValue(_facade, SourceItems.Select(s => s.UseHighTol), SourceItems, () => _facade.CriteriaPanelViewModel);
                    var action = _useHighTol.OnUserChanged;
                    _useHighTol.OnUserChanged = () =>
                    {
                        var commandBase = action();
                        _facade.RequestRefresh(this);
                        return commandBase;
                    };
                }

                return _useHighTol;
            }
        }
        /// <summary>
        /// These three are computed on each read rather than cached as refreshable wrappers, so
        /// they must be announced here or the view keeps stale values.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ToleranceString));
            RaisePropertyChanged(nameof(CriteriaDeviationState));
            RaisePropertyChanged(nameof(IsDeviationVisible));
        }

        protected virtual bool IsEqual(IMultiCriteriaDetail o)
        {
            // Checks one direction only: each local detail needs an Equals match in o, so an o
            // holding extra items still counts as equal, and duplicates are not counted.
            foreach (ICriteriaDetail item in SourceCritDetails.ToList())
            {
                if (!o.SourceCritDetails.Any(c => c.Equals(item)))
                    return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is IMultiCriteriaDetail o && IsEqual(o);
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();

        }
    }
}
