/*
 * Exposes a colorizer's settings as bindable display properties for one or more toys that provide
 * colorization settings. Most property objects are created lazily on first access and cached, and
 * edits become commands built from the providers' toys. Style changes apply to every provider's
 * toy, while colorbar visibility uses only the first. The Colorizer is fetched through a delegate
 * on every access, so stop lists, ValueSpan and the out-of-order warning follow whatever colorizer
 * it currently returns. Views registered with AddRefresh are refreshed whenever ProcessorRefresh
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
// ReSharper disable CheckNamespace
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
// ReSharper restore CheckNamespace
{
    [DebuggerDisplay("{ColorizerStyle.CurrentSelection}")]
    public class ColorizerBindable : RefreshableVmBase, IColorizerBindable
    {
        /// <summary>
        /// Views added by AddRefresh and taken out by RemoveRefresh; each receives ProcessorRefresh
        /// when this object does.
        /// </summary>
        private readonly GarsaliaThreadSafeHashSet<IRefreshable> _refreshables = new GarsaliaThreadSafeHashSet<IRefreshable>();
        
        public List<IProvideColorizationSettingsViewModel> SettingsProviders { get; }
        
        private SelectableValue<ColorizerStyleType> _colorizerStyle;

        private HighOrLowLimitWrapper _highLimitWrapper;

        private HighOrLowLimitWrapper _lowLimitWrapper;

        private HighOrLowWarningWrapper _highWarningWrapper;

        private HighOrLowWarningWrapper _lowWarningWrapper;

        private HighOrLowToleranceWrapper _highToleranceWrapper;

        private HighOrLowToleranceWrapper _lowToleranceWrapper;

        /// <summary>
        /// Called on every Colorizer access; the result is never cached here.
        /// </summary>
        private readonly Func<Colorizer> getColorizerManager;

        private readonly IFacade _facade;

        private BoolValue _showColorbarInMainGraphicsDisplay;

        /// <summary>
        /// Disposed and cleared in OnDispose.
        /// </summary>
        private IDisposable _waitingOnGraphicsVm;

        private LengthValue _zeroTick;

        private TextValue _warningMessage;

        public Colorizer Colorizer
        {
            get
            {
                return getColorizerManager();
            }
        }

        /// <summary>
        /// settingsProviders must hold at least one entry for ShowColorbarInMainGraphicsDisplay,
        /// whose delegates call First() and throw on an empty list.
        /// </summary>
        public ColorizerBindable(IFacade facade, List<IProvideColorizationSettingsViewModel> settingsProviders, Func<Colorizer> colorizer)
        {
            SettingsProviders = settingsProviders;
            getColorizerManager = colorizer;
            _facade = facade;
        }

        public override void ProcessorRefresh()
        {
            // Registered views are refreshed before the base refresh runs.
            _refreshables.ForEach(r => r.ProcessorRefresh());
            base.ProcessorRefresh();
        }

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public BoolValue ShowColorbarInMainGraphicsDisplay
        {
            get
            {
                // Reads false when there is no main graphics view model. Toggling issues one
                // command for the first provider's toy only, and the overlay is cast to
                // ColorBarOverlay for that command.
                return _showColorbarInMainGraphicsDisplay ?? (_showColorbarInMainGraphicsDisplay = new BoolValue(
                           () => Strings.ShowColorbar,
                           DisplayPropertyTooltip.None)
                       {
                           DataSource = () =>
                               _facade.MainGraphicsViewModel?.GraphicsPaneViewModel.ColorBarOverlay.IsColorbarVisible(SettingsProviders.First().GetToy()) ?? false,
                           CommandWhenChanged = newVal => new ToggleShowColorbarCommand(_facade,
                                                                                        SettingsProviders.First().GetToy().YieldList(),
                                                                                        newVal,
                                                                                        (ColorBarOverlay)_facade.MainGraphicsViewModel.GraphicsPaneViewModel.ColorBarOverlay)
                       });
            }
        }

        /// <summary>
        /// A new list of the seven offered styles is built on each access.
        /// </summary>
        private static List<ColorizerStyleType> ColorizerStyleOptions =>
            new List<ColorizerStyleType>
            {
                ColorizerStyleType.Equal,
                ColorizerStyleType.Growing,
                ColorizerStyleType.Shrinking,
                ColorizerStyleType.XButterfly_f0_0_0_f,
                ColorizerStyleType.XButterfly_0_f_0_f,
                ColorizerStyleType.XButterfly_0_0_f_f,
                ColorizerStyleType.XButterfly_0_f_f_f
            };

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public SelectableValue<ColorizerStyleType> ColorizerStyle
        {
            get
            {
                if (_colorizerStyle == null)
                {
                    // Built once. When the user changes the selection, one command sets the chosen
                    // BuildingValue on every provider's toy. Each option's display name is the
                    // localized text of its enum key.
                    _colorizerStyle = new SelectableValue<ColorizerStyleType>(
                        false,
                        () => ColorizerStyleOptions,
                        () => Colorizer.CurrentStyleType,
                        () => Strings.Colorization,
                        DisplayPropertyTooltip.None)
                    {
                        OnUserChanged = () => new SetColorizerStyleCommand(_facade, SettingsProviders.Select(sp => sp.GetToy()).ToList(), _colorizerStyle.BuildingValue), 
                        NamerFunc = (ColorizerStyleType optionStyle) => EnumHelper.GetLocalizationKey(optionStyle).Translate()
                    };
                }

                return _colorizerStyle;
            }
        }
        
        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public HighOrLowLimitWrapper HighLimitWrapper
        {
            get
            {
                // The limit, warning and tolerance wrappers all get this bindable plus MaxLimit or
                // MinLimit to pick which side of the range they edit.
                return _highLimitWrapper ?? (_highLimitWrapper = new HighOrLowLimitWrapper(_facade, this,  MaxOrMinLimit.MaxLimit));
            }
        }

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public HighOrLowLimitWrapper LowLimitWrapper
        {
            get
            {
                return _lowLimitWrapper ?? (_lowLimitWrapper = new HighOrLowLimitWrapper(_facade, this, MaxOrMinLimit.MinLimit));
            }
        }

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public HighOrLowWarningWrapper HighWarningWrapper
        {
            get
            {
                return _highWarningWrapper ?? (_highWarningWrapper = new HighOrLowWarningWrapper(_facade, this, MaxOrMinLimit.MaxLimit));
            }
        }

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public HighOrLowWarningWrapper LowWarningWrapper
        {
            get
            {
                return _lowWarningWrapper ?? (_lowWarningWrapper = new HighOrLowWarningWrapper(_facade, this, MaxOrMinLimit.MinLimit));
            }
        }
        
        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public HighOrLowToleranceWrapper HighToleranceWrapper
        {
            get { return _highToleranceWrapper ?? (_highToleranceWrapper = new HighOrLowToleranceWrapper(_facade, this, MaxOrMinLimit.MaxLimit)); }
        }

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public HighOrLowToleranceWrapper LowToleranceWrapper
        {
            get { return _lowToleranceWrapper ?? (_lowToleranceWrapper = new HighOrLowToleranceWrapper(_facade, this, MaxOrMinLimit.MinLimit)); }
        }
        
        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public TextValue WarningMessage
        {
            get
            {
                // The message shows whenever AreStopsInOrder is false, because VisibilityCheck is
                // bound to its negation.
                return _warningMessage ?? (_warningMessage = new TextValue(() => _facade, () => "InvalidColorBar", DisplayPropertyTooltip.None, true)
                {
                    DataSource = () => Strings.Stop_values_out_of_order_,
                    VisibilityCheck = () => !AreStopsInOrder
                });
            }
        }

        protected override void OnDispose()
        {
            // Nulling after disposing keeps a second OnDispose from disposing the same object
            // again.
            _waitingOnGraphicsVm?.Dispose();
            _waitingOnGraphicsVm = null;
            base.OnDispose();
        }

        /// <summary>
        /// Re-reads the colorizer on every call; WarningMessage shows while this is false.
        /// </summary>
        public bool AreStopsInOrder => Colorizer.StopsInOrder;

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public List<DisplayStop> ReverseDisplayStopList
        {
            get
            {
                // Stops are reversed, so the last working stop comes first. The result is null
                // when Colorizer is null, and a new list of DisplayStop objects is built on every
                // access.
                var stopList = Colorizer?.WorkingStyle.Stops.Reverse().ToList();
                if(stopList == null) return null;

                var displayStops = new List<DisplayStop>();
                foreach (var colorizerStop in stopList)
                {
                    displayStops.Add(new DisplayStop(_facade, colorizerStop));
                }

                return displayStops;
            }
        }

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public LengthValue ZeroTick
        {
            get
            {
                if (_zeroTick == null)
                {
                    _zeroTick = new LengthValue(() => _facade, () => nameof(ZeroTick), DisplayPropertyTooltip.None, true);
                    // The zero tick always reports 0.
                    _zeroTick.DataSource = () => 0;
                }

                return _zeroTick;
            }

        }

        [Property(intersectable: true, Composite = CompositeGroup.Colorizer)]
        public double ValueSpan
        {
            // Each ReverseDisplayStopList access below rebuilds the whole list from the colorizer.
            get
            {
                if (ReverseDisplayStopList == null || !ReverseDisplayStopList.Any())
                    return 0;

                // The first entry of the reversed list is the last working stop, and the last
                // entry is the first working stop.
                var red = ReverseDisplayStopList.First();
                var blue = ReverseDisplayStopList.Last();

                // With both end stops ignored there is no bounded span, so infinity is returned.
                if (red.Stop.IgnoreStop && blue.Stop.IgnoreStop)
                    return double.PositiveInfinity;

                if (red.Stop.IgnoreStop) // If the red stop is ignored (have to use blues+greens for the calc, instead of reds+greens)
                {
                    // Uses the last LowLimit stop in reversed order. First/Last throw if the
                    // needed stop type is absent. For example, Shrinking with LowWarning -0.2 and
                    // LowLimit -0.5 gives 0.3.
                    var greenLeft = ReverseDisplayStopList.Last(displayStop => displayStop.Stop.StopType == ColorizerStopType.LowLimit);

                    if (Colorizer.WorkingStyle.StyleType == ColorizerStyleType.Shrinking)
                    {
                        return ReverseDisplayStopList.First(displayStop => displayStop.Stop.StopType == ColorizerStopType.LowWarning).BuildingValue - greenLeft.BuildingValue;
                    }

                    return ReverseDisplayStopList.First(displayStop => displayStop.Stop.StopType == ColorizerStopType.LowTolerance).BuildingValue - greenLeft.BuildingValue;
                }
                else if (blue.Stop.IgnoreStop) // if the blue stop is ignored (have to use greens+reds for the calc, instead of the greens+blues)
                {
                    // Mirrors the branch above on the high side, e.g. HighLimit 0.5 minus
                    // HighTolerance 0.2 gives 0.3.
                    var greenRight = ReverseDisplayStopList.First(displayStop => displayStop.Stop.StopType == ColorizerStopType.HighLimit);

                    if (Colorizer.WorkingStyle.StyleType == ColorizerStyleType.Shrinking)
                    {
                        return greenRight.BuildingValue - ReverseDisplayStopList.First(displayStop => displayStop.Stop.StopType == ColorizerStopType.HighWarning).BuildingValue;
                    }

                    return greenRight.BuildingValue - ReverseDisplayStopList.First(displayStop => displayStop.Stop.StopType == ColorizerStopType.HighTolerance).BuildingValue;
                }

                // Neither end ignored: the absolute distance between the two end stops, e.g. 2 and
                // -2 gives 4.
                return Math.Abs(red.BuildingValue - blue.BuildingValue);
            }
        }

        public void AddRefresh(IRefreshable colorBarView)
        {
            _refreshables.Add(colorBarView);
        }

        public void RemoveRefresh(IRefreshable view)
        {
            _refreshables.Remove(view);
        }

        /// <summary>
        /// Decides whether one provider's colorization output is switched on. Constructions use
        /// MakeVectorGroupForFit, and three alignment behaviors use their own flag. Other alignment
        /// behaviors break out to the later checks, which test the view model for a mesh and the
        /// toy for a comparison before defaulting to true.
        /// </summary>
        private bool ShowSettings(IProvideColorizationSettingsViewModel providerVm)
        {
            var toy = providerVm.GetToy();
            switch (toy)
            {
                case Construction construction:                  return construction.Behavior.Settings.MakeVectorGroupForFit;
                case Alignment alignment:

                    switch (alignment.Behavior)
                    {
                        case AlignmentQuickAlign _:             return alignment.Behavior.Settings.MakeVectorGroup;
                        case AlignmentBestFit _:                return alignment.Behavior.Settings.MakeVectorGroup;
                        case AlignmentCloudToCADOrMesh toCAD:   return toCAD.TypedSettings.MakeColoredCloud;
                    }
                    break;
            }
            if (providerVm is MeshToyViewModel mesh)            return mesh.GetColorizationSettingsProvider().GetToy().GetMakeVectorGroupOption();
            // A comparison counts only when its output mode is not Point.
            if (toy is ComparisonToy comparison)                return comparison.Settings.DesiredOutput != ComparisonSettings.OutputMode.Point;
            return true;
        }

        /// <summary>
        /// True if any provider passes ShowSettings; false for an empty provider list.
        /// </summary>
        public bool IsVisible => SettingsProviders.Any(ShowSettings);
    }
}
