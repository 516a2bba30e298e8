/*
 * Exposes individual colorizer stops (high or low limit, tolerance and warning) as bindable
 * display values, and wraps one item's delta for display. Each stop wrapper derives its
 * ColorizerStopType from the Limit given to its constructor and reads the stop's current value
 * through Colorizer.GetStopFromStopType. Display values are built lazily on first access and then
 * reused on every refresh. User edits are turned into colorizer commands against GetToys().
 * DeltaWrapper stores delegates from its creator and calls them only when its bound properties are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class HighOrLowLimitWrapper : ColorizerWrapperBase
    {
        LengthValue _limitValue;
        PercentageValue _percentOfTolerance;

        /// <summary>
        /// MinLimit maps to LowLimit, and any other Limit maps to HighLimit.
        /// </summary>
        protected override ColorizerStopType StopType => Limit == MaxOrMinLimit.MinLimit ? ColorizerStopType.LowLimit : ColorizerStopType.HighLimit;

        /// <summary>
        /// Picks the side-specific error options, so a low limit offers MinError and Minus3Sigma
        /// and a high limit offers MaxError and Plus3Sigma.
        /// </summary>
        private StopValDataType MaxMinStopVal => Limit == MaxOrMinLimit.MinLimit ? StopValDataType.MinError : StopValDataType.MaxError;
        private StopValDataType SigmaStopVal => Limit == MaxOrMinLimit.MinLimit ? StopValDataType.Minus3Sigma : StopValDataType.Plus3Sigma;

        public HighOrLowLimitWrapper(IFacade facade, ColorizerBindable bindable, MaxOrMinLimit limit) : base(facade, bindable, limit) { }

        protected override List<StopValDataType> OptionsSource
        {
            get
            {
                // Only the first settings provider's tolerance colorizer is consulted, and First
                // throws if there are none. When it avoids the percent type, three options are
                // offered instead of four.
                if (Colorizer.AvoidUsingPercentToleranceType(_colorizerBindable.SettingsProviders.First().ToleranceSettingsBindable.Colorizer))
                    return new List<StopValDataType> { MaxMinStopVal, SigmaStopVal, StopValDataType.Custom };

                return new List<StopValDataType> { MaxMinStopVal, SigmaStopVal, StopValDataType.PercentOfToleranceRange, StopValDataType.Custom };
            }
        }

        /// <summary>
        /// Hidden when the base hides it, when no stop exists for StopType (the null comparison
        /// gives false), or when the stop is flagged IgnoreStop.
        /// </summary>
        public override bool IsVisible => base.IsVisible && (Colorizer.GetStopFromStopType(StopType)?.IgnoreStop == false);

        public override double? GetLimitValue => Colorizer.GetStopFromStopType(StopType)?.Val;

        /// <summary>
        /// Editing is enabled only when UsingCustom is true. OnUserChanged reads the building value
        /// from this same cached instance.
        /// </summary>
        [Refreshable]
        public override LengthValue LimitValue => _limitValue ?? (_limitValue = new LengthValue(() => _facade, () => Label, DisplayPropertyTooltip.None, false)
        {
            DataSource = () => GetLimitValue,
            OnUserChanged = () => new SetColorizerStopCommand(_facade, GetToys(), StopType, _limitValue.BuildingValue),
            EnabledCheck = () => UsingCustom,
        });


        /// <summary>
        /// Shows the percent of the tolerance range for this side, kept within 0 to 1000.
        /// </summary>
        [Refreshable] public PercentageValue PercentOfTolerance => _percentOfTolerance ?? (_percentOfTolerance = new PercentageValue(() => _facade, () => Strings.Percent_Of_Tolerance_Range, DisplayPropertyTooltip.None, true, true)
        {
            DataSource = () => StopType == ColorizerStopType.HighLimit ? _colorizerBindable.Colorizer.PercentOfHighTolerance : _colorizerBindable.Colorizer.PercentOfLowTolerance,
            CommandWhenChanged = val =>
            {
                // Only the edited side takes the new value, and the other keeps its current
                // percent, because the command sets both together. For example, editing the high
                // side to 120 while the low side is 100 sends high 120 and low 100.
                double high = Limit == MaxOrMinLimit.MaxLimit ? val : Colorizer.PercentOfHighTolerance;
                double low = Limit == MaxOrMinLimit.MinLimit ? val : Colorizer.PercentOfLowTolerance;
                return new SetColorizerPercentOfToleranceCommand(_facade, GetToys(), high, low);
            },
            VisibilityCheck = () =>
            {
                // Visible only when a stop exists for this side and its value type is
                // PercentOfToleranceRange.
                var stop = Colorizer.GetStopFromStopType(StopType);
                if (stop == null) return false;
                return stop.ValType == StopValDataType.PercentOfToleranceRange;
            },
            MinValue = 0,
            MaxValue = 1000,
        });
    };

    public class HighOrLowToleranceWrapper : ColorizerWrapperBase
    {
        LengthValue _toleranceValue;

        /// <summary>
        /// Same mapping as the limit wrapper, but to the tolerance stops.
        /// </summary>
        protected override ColorizerStopType StopType => Limit == MaxOrMinLimit.MinLimit ? ColorizerStopType.LowTolerance : ColorizerStopType.HighTolerance;

        public HighOrLowToleranceWrapper(IFacade facade, ColorizerBindable bindable, MaxOrMinLimit limit) : base(facade, bindable, limit) { }

        /// <summary>
        /// Tolerance stops offer no value-type choices.
        /// </summary>
        protected override List<StopValDataType> OptionsSource => null;

        public override double? GetLimitValue => Colorizer.GetStopFromStopType(StopType)?.Val;

        /// <summary>
        /// No change handler is set, so this value only mirrors the stop's current value.
        /// </summary>
        [Refreshable]
        public override LengthValue LimitValue => _toleranceValue ?? (_toleranceValue = new LengthValue(() => _facade, () => Label, DisplayPropertyTooltip.None, true)
        {
            DataSource = () => GetLimitValue,
        });
    }

    public class HighOrLowWarningWrapper : ColorizerWrapperBase
    {
        LengthValue _warningIncrement;
        LengthValue _warningOffset;

        /// <summary>
        /// Tests MaxLimit rather than MinLimit, so any non-max Limit maps to LowWarning.
        /// </summary>
        protected override ColorizerStopType StopType => Limit == MaxOrMinLimit.MaxLimit ? ColorizerStopType.HighWarning : ColorizerStopType.LowWarning;

        string LabelHelper => Limit == MaxOrMinLimit.MaxLimit ? Strings.High_Tol : Strings.Low_Tol;
        /// <summary>
        /// The high side gets "-" and the low side "+", appended after the tolerance label in
        /// Label2.
        /// </summary>
        string PlusOrMinus => Limit == MaxOrMinLimit.MaxLimit ? "-" : "+";
        string Label2 => $"{LabelHelper} {PlusOrMinus}";

        public HighOrLowWarningWrapper(IFacade facade, ColorizerBindable bindable, MaxOrMinLimit limit) : base(facade, bindable, limit) { }

        public override double? GetLimitValue => Colorizer.GetStopFromStopType(StopType)?.Val;

        /// <summary>
        /// EnabledCheck always returns false, so the warning stop can't be edited directly; it
        /// moves through WarningOffset.
        /// </summary>
        [Refreshable]
        public override LengthValue LimitValue => _warningIncrement ??
                                          (_warningIncrement = new LengthValue(() => _facade, () => Label, DisplayPropertyTooltip.None, true)
                                          {
                                              DataSource = () => GetLimitValue,
                                              EnabledCheck = () => false,
                                          });

        [Refreshable]
        public LengthValue WarningOffset => _warningOffset ??
                                  (_warningOffset = new LengthValue(() => _facade, () => Label2, DisplayPropertyTooltip.None, false)
                                   {
                                       DataSource = () => Limit == MaxOrMinLimit.MaxLimit ? Colorizer.HighWarningOffset : Colorizer.LowWarningOffset,
                                       CommandWhenChanged = val =>
                                       {
                                           // As with the percent command, the untouched side keeps
                                           // its current offset, so both offsets are sent
                                           // together.
                                           var high = Limit == MaxOrMinLimit.MaxLimit ? val : Colorizer.HighWarningOffset;
                                           var low = Limit == MaxOrMinLimit.MinLimit ? val : Colorizer.LowWarningOffset;

                                           return new SetColorizerWarningOffsetCommand(_facade, GetToys(), high, low);
                                       }
                                   });

        protected override List<StopValDataType> OptionsSource => null;
    };


    /// <summary>
	/// Delta will be the item's value MINUS the primary - or the amount you will have to move the item TO THE primary to have the error go to zero
	/// - i.e. if Delta is displayed as -10mm, you will have to move the item +10mm to place it on the primary 
	/// Deviation will be the delta converted to the GDT direction
	/// </summary>
	public class DeltaWrapper : RefreshableVmBase
    {
        BoolValue _isOutsideTolerance;
        private readonly Func<double?> _getDataValueInDisplay;
        private readonly Func<string> _getDisplay;
        private readonly Func<double?> _getVectorComponentInBuilding;
        private readonly Func<double, bool> _outsideBuildingTolerance;
        private readonly Func<bool> _usedInFit;

        public bool UsedInFit => _usedInFit();

        /// <summary>
        /// Only stores the delegates; none of them is called here.
        /// </summary>
        public DeltaWrapper(Func<double?> getDataValueInDisplay, Func<string> getDisplay, Func<double?> getVectorComponentInBuilding, Func<double, bool> outsideBuildingTolerance, Func<bool> usedInFit)
        {
            _getDataValueInDisplay = getDataValueInDisplay;
            _getDisplay = getDisplay;
            _getVectorComponentInBuilding = getVectorComponentInBuilding;
            _outsideBuildingTolerance = outsideBuildingTolerance;
            _usedInFit = usedInFit;
        }

        public double? DeltaDataSource => _getDataValueInDisplay();
        public string Delta => _getDisplay();

        /// <summary>
        /// When the vector component has a value, the tolerance delegate decides the result. When
        /// it is null, the result is false rather than null.
        /// </summary>
        [Refreshable]
        public BoolValue IsOutsideTolerance => _isOutsideTolerance ?? (_isOutsideTolerance = new BoolValue(() => Strings.Delta_In_Tolerance, DisplayPropertyTooltip.None) { DataSource = () => _getVectorComponentInBuilding() is var vcomp && vcomp.HasValue ? _outsideBuildingTolerance(vcomp.Value) : (bool?)false });

        /// <summary>
        /// UsedInFit and Delta are plain delegate-backed properties, not refreshable display
        /// values, so they are raised by name after the base refresh.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            this.RaisePropertyChanged(nameof(UsedInFit));
            this.RaisePropertyChanged(nameof(Delta));
        }
    }
}
