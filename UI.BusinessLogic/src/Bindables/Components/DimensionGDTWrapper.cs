/*
 * Drives a dimension-check editor for a selection of dimension checks, turning edits into
 * SetDimensionChecksToleranceCommand instances that apply to all selected checks at once.
 * DimensionGDTWrapper offers three toggles that switch the whole selection to a limit, plus/minus
 * or plus/minus-without-nominal tolerance, each started at zero. It also lazily owns two nested
 * wrappers that edit the numbers of the active kind. The nested wrappers get the same check source
 * and parent refresh action, so they read the same selection. Each nested wrapper is visible only
 * when every selected check already has its tolerance kind, and each re-raises its validity flag
 * after a base refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using GARSALIA.GDT;
using GARSALIA.Logging;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class DimensionGDTWrapper : RefreshableGDTBase<GDTCheckDimensionToy>
    {
        /// <summary>
        /// Each backing field is built on first access of its property and then reused for the life
        /// of this wrapper.
        /// </summary>
        private BoolValue _usingPlusMinus;
        private BoolValue _usingPlusMinusWithoutNominal;
        private BoolValue _usingTolLimit;
        private DimensionTolLimitGDTWrapper _dimensionTolLimitGDTWrapper;
        private DimensionTolPlusMinusNoNominalGDTWrapper _dimensionTolPlusMinusWrapper;

        public DimensionGDTWrapper(IFacade facade, Func<IList<GDTCheckToy>> getChecks, Action refreshParent) : base(refreshParent, facade, getChecks) { }

        [Refreshable]
        public BoolValue UsingTolLimit
        {
            get
            {
                // Reads true only when every selected check has a limit tolerance; for an empty
                // selection All returns true. Turning it on replaces each check's tolerance with a
                // limit of Low 0 and High 0, which the nested limit wrapper then edits.
                return _usingTolLimit ?? (_usingTolLimit =
                           new BoolValue(() => Strings.Using_Tol_Limit, tooltip: DisplayPropertyTooltip.None)
                           {
                               DataSource = () => CheckToys.All(d => d.Tolerance is GDTDimensionTolLimit),
                               OnUserChanged = () =>
                               {
                                   // Only a switch to true while visible yields a command.
                                   // Clearing the toggle, or any change while hidden, returns no
                                   // command, so unticking alone leaves the tolerances as they
                                   // are.
                                   if (_usingTolLimit.BuildingValue && IsVisible)
                                   {
                                       var checkModifier = new GDTDimensionTolLimit { Low = 0, High = 0 };
                                       return new SetDimensionChecksToleranceCommand(Facade, CheckToys, checkModifier);
                                   }
                                   return null;
                               }
                           });
            }
        }
        
        [Refreshable]
        public BoolValue UsingPlusMinus
        {
            get
            {
                return _usingPlusMinus ?? (_usingPlusMinus =
                           new BoolValue(() => Strings.Using_Plus_Minus, tooltip: DisplayPropertyTooltip.None)
                           {
                               DataSource = () => CheckToys.All(d => d.Tolerance is GDTDimensionTolPlusMinus),
                               OnUserChanged = () =>
                               {
                                   if (_usingPlusMinus.BuildingValue && IsVisible)
                                   {
                                       // Same pattern as UsingTolLimit, applying a plus/minus
                                       // tolerance with Minus and Plus at zero; Nominal is not set
                                       // here.
                                       var checkModifier = new GDTDimensionTolPlusMinus { Minus = 0, Plus = 0 };
                                       return new SetDimensionChecksToleranceCommand(Facade, CheckToys, checkModifier);
                                   }
                                   return null;
                               }
                           });
            }
        }

        [Refreshable]
        public BoolValue UsingPlusMinusWithoutNominal
        {
            get
            {
                return _usingPlusMinusWithoutNominal ?? (_usingPlusMinusWithoutNominal =
                           new BoolValue(() => Strings.Using_Plus_Minus_Without_Nominal, tooltip: DisplayPropertyTooltip.None)
                           {
                               DataSource = () =>
                               {
                                    // The with-nominal test runs first, so a selection holding any
                                    // plus/minus-with-nominal tolerance reads false even if the
                                    // second test alone would pass.
                                    if (CheckToys.Any(d => d.Tolerance is GDTDimensionTolPlusMinus)) return false;
                                    if (CheckToys.All(d => d.Tolerance is GDTDimensionTolPlusMinusNoNominal)) return true;
                                    return false;
                               },
                               OnUserChanged = () =>
                               {
                                   if (_usingPlusMinusWithoutNominal.BuildingValue && IsVisible)
                                   {
                                       // Applies a no-nominal tolerance of Minus 0 and Plus 0 to
                                       // every selected check when switched on while visible.
                                       var checkModifier = new GDTDimensionTolPlusMinusNoNominal { Minus = 0, Plus = 0 };
                                       return new SetDimensionChecksToleranceCommand(Facade, CheckToys, checkModifier);
                                   }
                                   return null;
                               }
                           });
            }
        }
        public bool ValidDimensionCheck
        {
            get
            {
                // The limit toggle wins if several read true. Both plus/minus toggles share the
                // single no-nominal wrapper, which also rebuilds with-nominal tolerances. With no
                // toggle on there is nothing to validate, so the result is true.
                if(UsingTolLimit.BuildingValue)  return DimensionTolLimitGDTWrapper.Valid;
                if(UsingPlusMinus.BuildingValue || UsingPlusMinusWithoutNominal.BuildingValue) return DimensionTolPlusMinusNoNominalWrapper.Valid;
                return true;
            }
        }
        
        /// <summary>
        /// Built on first use with the same check source and refresh action as this wrapper, so its
        /// view of the selection and its refreshes follow the parent's.
        /// </summary>
        [Refreshable]
        public DimensionTolPlusMinusNoNominalGDTWrapper DimensionTolPlusMinusNoNominalWrapper => _dimensionTolPlusMinusWrapper ?? (_dimensionTolPlusMinusWrapper = new DimensionTolPlusMinusNoNominalGDTWrapper(Facade, _getChecks,RefreshParent));

        [Refreshable]
        public DimensionTolLimitGDTWrapper DimensionTolLimitGDTWrapper => _dimensionTolLimitGDTWrapper ?? (_dimensionTolLimitGDTWrapper = new DimensionTolLimitGDTWrapper(Facade, _getChecks, RefreshParent));
        
        /// <summary>
        /// Reads the lower bound of a check's tolerance: Minus for either plus/minus kind, Low for
        /// a limit, and 0 for a null check or any other tolerance. For example, a limit with Low 2
        /// and High 5 gives 2.
        /// </summary>
        public static double GetCurrentLow(GDTCheckDimensionToy dimensionCheck)
        {
            if (dimensionCheck?.Tolerance is GDTDimensionTolPlusMinusNoNominal cast) return cast.Minus;
            if (dimensionCheck?.Tolerance is GDTDimensionTolPlusMinus castWithNominal) return castWithNominal.Minus;
            if (dimensionCheck?.Tolerance is GDTDimensionTolLimit castLimit) return castLimit.Low;
            return 0d;
        }

        /// <summary>
        /// Counterpart of GetCurrentLow that returns Plus or High; the same limit gives 5, and a
        /// null check gives 0.
        /// </summary>
        public static double GetCurrentHigh(GDTCheckDimensionToy dimensionCheck)
        {
            if (dimensionCheck?.Tolerance is GDTDimensionTolPlusMinusNoNominal cast) return cast.Plus;
            if (dimensionCheck?.Tolerance is GDTDimensionTolPlusMinus castWithNominal) return castWithNominal.Plus;
            if (dimensionCheck?.Tolerance is GDTDimensionTolLimit castLimit) return castLimit.High;
            return 0d;
        }
        
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // ValidDimensionCheck is computed from the nested wrappers and has no [Refreshable]
            // attribute, so it is raised explicitly after the base refresh to make bindings
            // re-read it.
            RaisePropertyChanged(nameof(ValidDimensionCheck));
        }
    }
    
    /// <summary>
    /// Edits Plus, Minus and, when every matching tolerance has one, Nominal for a selection of
    /// plus/minus tolerances. Each edit writes all fields back together as one new tolerance.
    /// </summary>
    public class DimensionTolPlusMinusNoNominalGDTWrapper : RefreshableGDTBase<GDTCheckDimensionToy>
    {
        private LengthValue _minus;
        private LengthValue _nominal;
        private LengthValue _plus;

        public DimensionTolPlusMinusNoNominalGDTWrapper(IFacade facade,Func<IList<GDTCheckToy>> getChecks,  Action refreshParent) : base(refreshParent, facade, getChecks) { }

        /// <summary>
        /// Narrows the no-nominal list to entries that are also with-nominal tolerances; the counts
        /// of the two lists decide which tolerance kind is rebuilt.
        /// </summary>
        private List<GDTDimensionTolPlusMinus> DimensionCheckWithNominals => DimensionChecks.OfType<GDTDimensionTolPlusMinus>().ToList();
        /// <summary>
        /// Null checks and checks whose tolerance is not a no-nominal kind are dropped, so the
        /// count can be less than CheckToys.Count.
        /// </summary>
        private List<GDTDimensionTolPlusMinusNoNominal> DimensionChecks => CheckToys.Select(c => c?.Tolerance as GDTDimensionTolPlusMinusNoNominal).Where(c => c != null).ToList();

        /// <summary>
        /// Visible only when no selected check was dropped from DimensionChecks; for example, 3
        /// checks with 2 matching tolerances hide the editor.
        /// </summary>
        public override bool IsVisible => base.IsVisible && DimensionChecks.Count == CheckToys.Count;

        private GDTDimensionTol CurrentTolerance
        {
            get
            {
                // When every matching tolerance has a nominal, a with-nominal tolerance is rebuilt
                // from all three field values. With no matching tolerances both counts are zero,
                // so this branch is taken too.
                if (DimensionCheckWithNominals.Count == DimensionChecks.Count)
                {
                    return new GDTDimensionTolPlusMinus { Minus = Minus.BuildingValue, Nominal = Nominal.BuildingValue, Plus = Plus.BuildingValue };
                }
                // Mixed tolerances with and without a nominal, where every check still matches:
                // the nominal is dropped and a no-nominal tolerance is built.
                if (DimensionChecks.Count == CheckToys.Count)
                {
                    return new GDTDimensionTolPlusMinusNoNominal { Minus = Minus.BuildingValue, Plus = Plus.BuildingValue };
                }
                // Reached only when some check lacks a matching tolerance, a case OnUserChanged
                // rules out through IsVisible before it reads CurrentTolerance.
                return null;
            }
        }

        [Refreshable]
        public LengthValue Plus
        {
            get
            {
                if (_plus == null)
                {
                    // The DataSource lambda reads the _plus field when it is called, after the
                    // assignment has finished, so it receives this instance. Plus may not go below
                    // 0.
                    _plus = new SimplifiedMultiLengthValue(() => Facade, () => Strings.Plus,
                                                           DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => GetDataSourceAndCheckDiffValues(DimensionChecks.Select(d => d?.Plus), _plus),
                        OnUserChanged = OnUserChanged,
                        MinValue = 0
                    };
                }
                return _plus;
            }
        }

        [Refreshable]
        public LengthValue Minus
        {
            get
            {
                if (_minus == null)
                {
                    // Minus has MaxValue 0, so the lower deviation is entered as zero or negative,
                    // for example -0.1 rather than 0.1.
                    _minus = new SimplifiedMultiLengthValue(() => Facade, () => Strings.Minus,
                                                            DisplayPropertyTooltip.None, false)
                    {
                        OnUserChanged = OnUserChanged,
                        DataSource = () => GetDataSourceAndCheckDiffValues(DimensionChecks.Select(d => d?.Minus), _minus),
                        MaxValue = 0
                    };
                }
                return _minus;
            }
        }

        [Refreshable]
        public LengthValue Nominal
        {
            get
            {
                if (_nominal == null)
                {
                    // Nominal reads only with-nominal tolerances and is shown only when every
                    // matching tolerance has one; it may not go below 0.
                    _nominal = new SimplifiedMultiLengthValue(() => Facade, () => Strings.Nominal,
                                                              DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => GetDataSourceAndCheckDiffValues(DimensionCheckWithNominals.Select(d => d?.Nominal), _nominal),
                        OnUserChanged = OnUserChanged,
                        VisibilityCheck = () => DimensionCheckWithNominals.Count == DimensionChecks.Count,
                        MinValue = 0
                    };
                }
                return _nominal;
            }
        }

        /// <summary>
        /// Nominal is not part of validity; only the displayed Minus and Plus values are checked.
        /// </summary>
        public bool Valid => !Minus.DisplayValueIsInvalid && !Plus.DisplayValueIsInvalid;

        /// <summary>
        /// Any edit to Plus, Minus or Nominal rebuilds the whole tolerance from the current
        /// building values of all fields, so the unchanged fields are written again alongside the
        /// changed one. A hidden wrapper returns no command.
        /// </summary>
        private ICommandBase OnUserChanged()
        {
            if (!IsVisible) return null;
            return new SetDimensionChecksToleranceCommand(Facade, CheckToys, CurrentTolerance);
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // Valid is derived from the field states, so it is raised after the base refresh.
            RaisePropertyChanged(nameof(Valid));
        }
    }

    /// <summary>
    /// Edits High and Low of limit tolerances for the selection, turning each edit into one command
    /// that sets both bounds on every selected check.
    /// </summary>
    public class DimensionTolLimitGDTWrapper : RefreshableGDTBase<GDTCheckDimensionToy>
    {
        private LengthValue _high;
        private LengthValue _low;
        private string _warningMessage;

        public DimensionTolLimitGDTWrapper(IFacade facade,Func<IList<GDTCheckToy>> getChecks,  Action refreshParent) : base(refreshParent, facade, getChecks) { }

        /// <summary>
        /// Checks with any other tolerance kind are dropped, so a shorter list than CheckToys means
        /// a mixed selection.
        /// </summary>
        private List<GDTDimensionTolLimit> DimesionTolLimits => CheckToys.Select(c => c.Tolerance as GDTDimensionTolLimit).Where(c => c != null).ToList();

        public override bool IsVisible => base.IsVisible && DimesionTolLimits.Count == CheckToys.Count;

        [Refreshable]
        public LengthValue High
        {
            get
            {
                if (_high == null)
                {
                    // Both bounds have MinValue 0, so neither may go below 0.
                    _high = new SimplifiedMultiLengthValue(() => Facade, () => Strings.High,
                                                           DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => GetDataSourceAndCheckDiffValues(DimesionTolLimits.Select(d => d?.High), _high),
                        OnUserChanged = OnUserChanged,
                        MinValue = 0
                    };
                }
                return _high;
            }
        }

        [Refreshable]
        public LengthValue Low
        {
            get
            {
                if (_low == null)
                {
                    _low = new SimplifiedMultiLengthValue(() => Facade, () => Strings.Low,
                                                          DisplayPropertyTooltip.None, false)
                    {
                        OnUserChanged = OnUserChanged,
                        DataSource = () => GetDataSourceAndCheckDiffValues(DimesionTolLimits.Select(d => d?.Low), _low),
                        MinValue = 0
                    };
                }
                return _low;
            }
        }

        public bool Valid => !High.DisplayValueIsInvalid && !Low.DisplayValueIsInvalid;

        public string WarningMessage
        {
            get { return _warningMessage; }
            // Raises a change notification on every set, even when the value is unchanged.
            set
            {
                _warningMessage = value;
                RaisePropertyChanged(nameof(WarningMessage));
            }
        }
        
        private ICommandBase OnUserChanged()
        {
            if (!IsVisible) return null;
            // Both bounds come from the fields' current building values, so editing High also
            // rewrites Low with whatever the Low field holds. For example, High 5 with Low 2 gives
            // a 2-to-5 limit on every check.
            var checkModifier = new GDTDimensionTolLimit { High = High.BuildingValue, Low = Low.BuildingValue };
            return new SetDimensionChecksToleranceCommand(Facade, CheckToys, checkModifier);
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(Valid));
        }
    }
}
