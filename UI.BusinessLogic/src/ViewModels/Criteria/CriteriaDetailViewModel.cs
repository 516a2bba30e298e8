/*
 * Presents one toleranced criterion (name, nominal, actual, delta, low and high tolerance, amount
 * out and an active flag) as lazily built bindable values for a UI. Each bindable pulls its data
 * through a DataSource delegate that reads the current Criteria, so assigning Criteria and calling
 * ProcessorRefresh makes all of them re-read. User edits to the tolerance fields write straight
 * into Criteria.Tolerance, and RefreshToleranceValues then asks the facade to refresh the related
 * bindables and the owning source view model. Changes to the nominal, its override flag and the
 * active flag are routed through command objects instead. Subclasses choose the concrete value
 * type by implementing Factory.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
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
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Criteria
{
	/// <summary>
	/// Two instances are equal when they are the same generic type, share the same criteria source
	/// reference, and match on tag, criterion name and index.
	/// </summary>
	[DebuggerDisplay("Tag={Tag}")]
	public abstract class CriteriaDetailViewModel<TProperty, TDisplay> :  RefreshableVmBase, ICriteriaDetail
		where TProperty : DoubleBasedValue<double, double?, TDisplay> where TDisplay : DisplayTypeBase
	{
		public ApplicationSettings Settings => ApplicationSettings.Instance;

        protected readonly ITolerancedCriteriaSet _critSource;
		/// <summary>
		/// Yields null when the criteria source is not a Toy; RefreshToleranceValues and the
		/// nominal payloads both accept that null.
		/// </summary>
		public IToyViewModel CriteriaSourceViewModel => _critSource is Toy toy? toy.GetViewModel<IToyViewModel>(null) : null;

		protected readonly IFacade _facade;

		private BoolValue _activeDisplay;
		/// <summary>
		/// ActiveDisplay reads this field, not Criteria, so the active state lives only in this
		/// view model until its command changes it.
		/// </summary>
		private bool _active;

		private bool _itemNameColumnVisible;

		/// <summary>
		/// Index used by DoesThisWrappedItemMatchThisCriteria and equality; CurrentIndex reads and
		/// writes it.
		/// </summary>
		private int _startingIndex;

        private TolerancedCriteriaDouble _criteria;

		private TextValue _name;
        /// <summary>
        /// Each of these is null until its property is first read, which builds it through Factory.
        /// </summary>
        protected TProperty _nominal, _actual, _delta, _lowTol, _highTol, _amtOut;
        protected BoolValue _nominalOverridden;
		private BoolValue _useLowTol;
		private BoolValue _useHighTol;

		protected bool CanOverrideNominal => GARSALIA.Data.Metrology.Criteria.CanOverrideNominal(Tag);

		/// <summary>
		/// Only stores its arguments and builds no bindables, so Host must already hold its final
		/// override set when Nominal is first read.
		/// </summary>
		protected CriteriaDetailViewModel(
            IFacade facade,
            TolerancedCriteriaDouble criteria,
			ITolerancedCriteriaSet critSource,
			ICriteria host,
			int startingIndex)
		{
			Host = host;
			_facade = facade;
			_critSource = critSource;
			_criteria = criteria;
			_startingIndex = startingIndex;
		}
		public bool ItemNameColumnVisible
		{
			get
			{
				return _itemNameColumnVisible;
			}
			set
			{
				_itemNameColumnVisible = value;
				RaisePropertyChanged(nameof(ItemNameColumnVisible));
			}
		}

		/// <summary>
		/// All three checks must pass. For example, the same tag and criterion name at index 2,
		/// while this instance holds index 1, returns false.
		/// </summary>
		public bool DoesThisWrappedItemMatchThisCriteria(
            TolerancedCriteriaDouble tolerancedCriteria,
            int currentIndex)
		{
			if (tolerancedCriteria.Tag != Tag) return false;
			if (tolerancedCriteria.Criteria.Name != Criteria.Criteria.Name) return false;
			if (currentIndex != _startingIndex) return false;

			return true;
		}

		public int CurrentIndex
		{
			get
			{
				return _startingIndex;
			}
			// Raises no change notification; later matching and Equals use the new value.
			set
			{
                _startingIndex = value;
			}
        }

        /// <summary>
        /// The label may be null, as AmtOut and GetEditorDialog pass. GetEditorDialog calls it only
        /// to test the returned type, so each read of that property creates an extra unused
        /// instance.
        /// </summary>
        protected abstract TProperty Factory(Func<string> label, bool isReadOnly);

		public bool Active
		{
			get { return _active; }
			set
			{
                // Refreshes only on a real change; the refresh makes ActiveDisplay re-read _active
                // through its DataSource. No change notification is raised for Active itself.
                if (value == _active) return;
				_active = value;
				ActiveDisplay.ProcessorRefresh();
			}
		}

		public GARSALIA.Data.Metrology.Criteria.Type Tag => Criteria.Tag;


		/// <summary>
		/// First tolerance in the source with this tag, or null if none; this is separate from
		/// Criteria.Tolerance, which the tolerance bindables edit.
		/// </summary>
		public ToleranceDouble ToleranceValue => _critSource.CriteriaTolerances.Tolerances.FirstOrDefault(t => t.Tag == Tag)?.Tolerance;

		[Refreshable]
        public TolerancedCriteriaDouble Criteria
        {
            get { return _criteria; }
            set
            {
                // Replacing the wrapped criterion and refreshing makes every DataSource delegate
                // read from the new one.
                _criteria = value;
                ProcessorRefresh();
            }
        }

		[Refreshable]
		public BoolValue ActiveDisplay
		{
			get {
				if (_activeDisplay == null)
				{
					_activeDisplay = new BoolValue(() => Strings.Criteria_Active);
					_activeDisplay.DataSource = () => _active;
					// A user toggle produces a command rather than setting _active directly.
					_activeDisplay.CommandWhenChanged = (val) => SetCriteriaActiveCommand.GetSetActiveCommand(_facade, this, val);
				}
				return _activeDisplay; }
		}

		[Refreshable]
		public TextValue Name
		{
			get {if (_name == null)
				{
					_name = new TextValue(() => _facade, () => Strings.Name);
					_name.DataSource = () => Criteria?.Criteria.Name;
				}
				return _name; }
		}

		/// <summary>
		/// Derived from the current building values and text of the tolerance bindables, plus
		/// whether this tag allows a low tolerance; ProcessorRefresh raises its change since
		/// nothing else does.
		/// </summary>
		public virtual String ToleranceString => ToleranceHelper.GetToleranceString(UseHighTol.BuildingValue, UseLowTol.BuildingValue, HighTol.BindableText, LowTol.BindableText, HighTol.BuildingValue, LowTol.BuildingValue, GARSALIA.Data.Metrology.Criteria.AllowLowTolerance(Tag));

		[Refreshable]
		public TProperty Nominal
		{
			get
			{
				if(_nominal == null)
				{
					// Editable only when the tag allows overriding and Host has an override set.
					// The flag is fixed when the value is built, so later changes to Host do not
					// alter it.
					_nominal = Factory(()=>Strings.Nominal, !(CanOverrideNominal && Host.CriteriaNominalOverrides != null));
					_nominal.DataSource = () => Criteria?.Criteria.Nominal;
                    // An edit produces a single payload aimed at Host's override set, which also
                    // names the source view model to refresh.
                    _nominal.CommandWhenChanged = (newVal) => new SetCriteriaNominalCommand(_facade, new SetCriteriaNominalPayload
                    {
                        Set = Host.CriteriaNominalOverrides,
                        Criteria = Criteria.Criteria,
                        ToRefresh = CriteriaSourceViewModel,
                        NewValue = newVal
                    }.YieldList());
                    _nominal.VisibilityCheck = () => Criteria?.Criteria.Nominal != null;

					// Negative nominals are allowed only for tags that permit them; otherwise the
					// minimum is 0.0.
					_nominal.MinValue = GARSALIA.Data.Metrology.Criteria.CanNominalBeNegative(Tag) ? double.MinValue : 0.0;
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
                    // Has no label; a toggle goes through GetOverrideNominalCommand.
                    _nominalOverridden = new BoolValue(() => null)
                    {
                        DataSource = () => Criteria?.Criteria.NominalOverridden,
                        CommandWhenChanged = (val) => SetCriteriaNominalCommand.GetOverrideNominalCommand(_facade, this, val)
                    };
                }
                return _nominalOverridden;
            }
        }

        /// <summary>
        /// Tags that cannot be overridden get an empty list. Otherwise the new value is: state
        /// false gives null; state true keeps the current nominal if it is already overridden, else
        /// 0.0. For example, state true with NominalOverridden false gives NewValue 0.0.
        /// </summary>
        public Func<bool, List<SetCriteriaNominalPayload>> GetCriteriaNominalPayloads => (state) =>
        {
            if (!GARSALIA.Data.Metrology.Criteria.CanOverrideNominal(Tag))
            {
                // Exit conditions. 
                return new List<SetCriteriaNominalPayload>();
            }
            var newVal = state ? Criteria.Criteria.NominalOverridden ? Criteria.Criteria.Nominal : 0.0 : (double?)null;
            return new SetCriteriaNominalPayload
            {
                Set = Host.CriteriaNominalOverrides,
                Criteria = Criteria.Criteria,
                ToRefresh = CriteriaSourceViewModel,
                NewValue = newVal
            }.YieldList();
        };

		[Refreshable]
		public TProperty Actual
		{
			get { if(_actual == null)
				{
					// Actual and Delta are always read-only and hidden when the criterion has no
					// such value.
					_actual = Factory(()=>Strings.Actual, true);
					_actual.DataSource = () => Criteria?.Criteria.Actual;
					_actual.VisibilityCheck = () => Criteria.Criteria.Actual != null;
				}
				return _actual; }
		}

		[Refreshable]
		public TProperty Delta
		{
			get { if(_delta == null)
				{
					_delta = Factory(()=>Strings.Delta, true);
					_delta.DataSource = () => Criteria?.Criteria.Delta;
					_delta.VisibilityCheck = () => Criteria.Criteria.Delta != null;
				}
				return _delta; }
        }

		[Refreshable]
        public virtual TProperty LowTol
		{
			get { if(_lowTol == null)
				{
					// Enabled only while the use-low checkbox is checked. A user edit creates the
					// tolerance object if it is missing, stores the building value, then refreshes
					// every dependent value.
					_lowTol = Factory(()=>Strings.Set_Low_Tolerance, false);
					_lowTol.DataSource = () => Criteria?.Tolerance?.LowTol;
					_lowTol.EnabledCheck = () => UseLowTol.DisplayValue == true;
					_lowTol.OnUserChanged = () =>
						{
                            if (Criteria.Tolerance == null) Criteria.Tolerance = new ToleranceDouble();
                            Criteria.Tolerance.LowTol = _lowTol.BuildingValue;
							RefreshToleranceValues();
							return null;
						};
				}
				return _lowTol; }
		}

		[Refreshable]
        public virtual TProperty HighTol
		{
			get { if(_highTol == null)
				{
					// Mirrors LowTol for the high side, gated by UseHighTol.
					_highTol = Factory(()=>Strings.Set_High_Tolerance, false);
					_highTol.DataSource = () => Criteria?.Tolerance?.HighTol;
					_highTol.EnabledCheck = () => UseHighTol.DisplayValue == true;
					_highTol.OnUserChanged = () =>
						{
                            if (Criteria.Tolerance == null) Criteria.Tolerance = new ToleranceDouble();
                            Criteria.Tolerance.HighTol = _highTol.BuildingValue;
							RefreshToleranceValues();
							return null;
						};
				}
				return _highTol; }
		}

		public virtual IViewBoss GetEditorDialog
		{
			get
			{
				// A fresh helper and dialog view model are built on each read. A LengthValue from
				// Factory picks the length editor; any other type picks the angle editor.
				var eth = EditToleranceHelper.GetCriteriaEditToleranceHelper(_critSource, Tag);

				IViewBoss retDialog = null;

				if (Factory(null, false) is LengthValue)
				{
					retDialog = new EditLengthToleranceDoubleViewModel(_facade, eth).GetEditToleranceDialog;
				}
				else // no reason to make it an else if, we have covered all possibilities
				{
					retDialog = new EditAngleToleranceDoubleViewModel(_facade, eth).GetEditToleranceDialog;
				}
				
				return retDialog;
			}
		}

		/// <summary>
		/// A one-element list pairing this view model's criteria source with its tag.
		/// </summary>
		public List<(ITolerancedCriteriaSet, GARSALIA.Data.Metrology.Criteria.Type)> GetCriteriaInfo => new List<(ITolerancedCriteriaSet, GARSALIA.Data.Metrology.Criteria.Type)>() { (_critSource, Tag) };

		public ICommand SetCriteriaTolerance
		{
			get
			{
				// A new command is built on each read, and each execution shows a newly built
				// editor dialog.
				return new AsyncDelegateCommand(async (_) =>
				{
					await GetEditorDialog.Show();
				});
			}
		}

		[Refreshable]
        public virtual TProperty AmtOut
		{
			get { 
                if(_amtOut == null)
				{
					_amtOut = Factory(null, true);
					// Null when there is no delta or no tolerance; otherwise it is the tolerance's
					// EvaluateAmountOut applied to the delta.
					_amtOut.DataSource = () =>
					{
                        if (Criteria?.Criteria.Delta != null)
                        {
                            return Criteria?.Tolerance?.EvaluateAmountOut(Criteria.Criteria.Delta.Value);
                        }
                        return null;
					};
				}
				return _amtOut;
			}
		}

        [Refreshable]
        public BoolValue UseLowTol
        {
            get
            {
                if (_useLowTol == null)
                {
                    _useLowTol = new BoolValue(() => Strings.Use_Low_Tolerance);
                    // Reads false when the criterion has no tolerance object.
                    _useLowTol.DataSource = () => Criteria.Tolerance?.UseLow ?? false;
                    _useLowTol.OnUserChanged = () =>
                    {
                        // When both use flags end up off, the whole tolerance object is removed,
                        // so CriteriaDeviationState then reports NoTolerance; otherwise the
                        // tolerance is created if needed and only UseLow is updated.
                        if (!_useLowTol.BuildingValue && !_useHighTol.BuildingValue)
                        {
                            Criteria.Tolerance = null;
                        } else
                        {
                            if (Criteria.Tolerance == null) Criteria.Tolerance = new ToleranceDouble();
                            Criteria.Tolerance.UseLow = _useLowTol.BuildingValue;
                        }
                        RefreshToleranceValues();
                        return null;
                    };
                }
                return _useLowTol;
            }
        }

        public ICriteria Host { get; }

        [Refreshable]
        public BoolValue UseHighTol
        {
            get
            {
                if (_useHighTol == null)
                {
                    _useHighTol = new BoolValue(() => Strings.Use_High_Tolerance);
                    _useHighTol.DataSource = () => Criteria.Tolerance?.UseHigh ?? false;
                    _useHighTol.OnUserChanged = () =>
                    {
                        // Same rule as UseLowTol: both flags off removes the tolerance object,
                        // otherwise only UseHigh is updated.
                        if (!_useLowTol.BuildingValue && !_useHighTol.BuildingValue)
                        {
                            Criteria.Tolerance = null;
                        } else
                        {
                            if (Criteria.Tolerance == null) Criteria.Tolerance = new ToleranceDouble();
                            Criteria.Tolerance.UseHigh = _useHighTol.BuildingValue;
                        }
                        RefreshToleranceValues();
                        return null;
                    };
                }
                return _useHighTol;
            }
        }

		public override void ProcessorRefresh()
		{
			base.ProcessorRefresh();
			// These computed properties are raised explicitly after the base refresh.
			RaisePropertyChanged(nameof(ToleranceString));
			RaisePropertyChanged(nameof(CriteriaDeviationState));
			RaisePropertyChanged(nameof(IsDeviationVisible));
			RaisePropertyChanged(nameof(ItemNameColumnVisible));
		}

		protected void RefreshToleranceValues()
		{
			// Reading each property here also builds any bindable not yet created. The source view
			// model is refreshed too, when there is one, so its display follows the new tolerance.
			_facade.RequestRefresh(UseLowTol);
			_facade.RequestRefresh(UseHighTol);
			_facade.RequestRefresh(LowTol);
			_facade.RequestRefresh(HighTol);
			_facade.RequestRefresh(AmtOut);
            if (CriteriaSourceViewModel != null) _facade.RequestRefresh(CriteriaSourceViewModel);
		}

		public virtual CriteriaDeviationState CriteriaDeviationState
		{
			get
			{
				// Checked in order: no delta gives NoValue, no active tolerance gives NoTolerance,
				// a zero amount out gives InTolerance, anything else gives OutOfTolerance.
				var delta = Criteria?.Criteria.Delta;

				if (!delta.HasValue) return CriteriaDeviationState.NoValue;

				var tol = Criteria?.Tolerance;

				// Tolerance is null or inactive: the result is NoTolerance, not OutOfTolerance.
				if (tol?.IsActive() != true) return CriteriaDeviationState.NoTolerance;

                // InTolerance means the amount outside the tolerance is zero within floating-point
                // tolerance. Any nonzero amount out is Failed.
                if (tol.EvaluateAmountOut(delta.Value).IsZeroWithinTolerance()) return CriteriaDeviationState.InTolerance;

				return CriteriaDeviationState.OutOfTolerance;
			}
		}

		/// <summary>
		/// Visible whenever a delta exists, including the NoTolerance case.
		/// </summary>
		public bool IsDeviationVisible => CriteriaDeviationState != CriteriaDeviationState.NoValue;

		protected virtual bool IsEqual(ICriteriaDetail obj)
		{
			if (!(obj is CriteriaDetailViewModel<TProperty, TDisplay> CriteriaDetailVM))
			{
				return false;
			}

			// Interface operands compare by reference, so two sources with equal contents are
			// still treated as different.
			if (_critSource != CriteriaDetailVM._critSource) return false;

			return DoesThisWrappedItemMatchThisCriteria(CriteriaDetailVM.Criteria, CriteriaDetailVM.CurrentIndex);
		}

		public override bool Equals(Object obj)
		{
            // Any object that is not an ICriteriaDetail is unequal; all other cases go to IsEqual.
            return obj is ICriteriaDetail newCriteria && IsEqual(newCriteria);
        }

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
    }
}
