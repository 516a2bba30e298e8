/*
 * Builds the view model for a point cloud, which supplies its property-panel entries, colorization
 * data and callout anchor. Point size is the one value it serializes itself; the other panel
 * objects are created lazily and cached in fields. Colorization is not held here: every colour,
 * tolerance and statistics query goes through the view model of the cloud's computation, found by
 * GetColorizationSettingsProvider. Each live instance is counted in the facade's cloud count,
 * incremented on construction or Restore and decremented on dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces;
using GARSALIA.Data.Framework;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class CloudToyViewModel : PhysicalToyViewModel<CloudToy>, IColorizedToyVm
    {
        /// <summary>
        /// Fallback point size, used when deserialized data has no stored size and when a new cloud
        /// has no bundle view model to copy from.
        /// </summary>
        public const double DefaultCloudPointSize = 0.01;
        /// <summary>
        /// Serialization key; changing it stops previously saved sizes from being read, so they
        /// fall back to the default.
        /// </summary>
        private const string CloudPointSizeKey = "CloudPointSizeJobUnits";

        private UlongValue _pointCount;
        private double _cloudPointSize;
        private ContainerDetail _colorizationContainer;
        private StatisticsBindable _summaryStatisticsBindable;
        private LengthIterator _cloudPointSizeDisplayProperty;
        private TextValue _timestamp;

        protected CloudToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The false return signals the key could not be read, so the default is used instead.
            if (!info.GetValue(CloudPointSizeKey, out _cloudPointSize))
            {
                _cloudPointSize = DefaultCloudPointSize;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(CloudPointSizeKey, _cloudPointSize);
        }

        /// <summary>
        /// The deserialization constructor does not count the cloud; Restore is what adds it to the
        /// facade's cloud count, so a restored instance must have Restore called to keep the count
        /// paired with OnDispose.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            CommonInitialization();
        }

        /// <summary>
        /// Point size starts from the bundle's view model when one exists and is of type
        /// CloudBundleViewModel, otherwise from the default.
        /// </summary>
        public CloudToyViewModel(CloudToy toy, IFacade facade)
            : base(toy, facade)
        {
            var cloudBundleViewModel = Facade.ViewModelForToy(Toy.GetCloudBundle()) as CloudBundleViewModel;
            _cloudPointSize = cloudBundleViewModel?.CloudPointSize ?? DefaultCloudPointSize;

            Construction construction = Toy.GetConstructionWhoMakesMe();
            if (construction != null && construction.GetFeatureExtractionCloud() == Toy) // if we're a complex measurement, stow our cloud away in a browsing folder
            {
                VisibilityState = VisibilityState.AutoHidden;
            }

            if (Toy.GetFirstTypeInPathsToRoot<CrossSectionCutToy>() != null) // if we're the result of creating a cross-section cut, stow our cloud away in a browsing folder
            {
                VisibilityState = VisibilityState.AutoHidden;
            }

            CommonInitialization();
        }

        /// <summary>
        /// Shared by the normal constructor and Restore so both paths add one to the cloud count
        /// exactly once per instance.
        /// </summary>
        private void CommonInitialization()
        {
            Facade.FacadeContentInfo.IncrementCloudCount();
        }

        /// <summary>
        /// Undoes the increment from CommonInitialization before base disposal.
        /// </summary>
        protected override void OnDispose()
        {
            Facade.FacadeContentInfo.DecrementCloudCount();
            base.OnDispose();
        }

        public double CloudPointSize
        {
            get { return _cloudPointSize; }
            set { _cloudPointSize = value; }
        }

        /// <summary>
        /// Created once on first access; its visibility is re-evaluated through the delegate, so
        /// the group hides whenever no tolerance settings are found.
        /// </summary>
        [Container(Group.Colorization, Group.None, MappingConstants.DefaultPriority, null, false, Order = 250)]
        public ContainerDetail ColorizationContainer => _colorizationContainer ??
                                                        (_colorizationContainer = new ContainerDetail
                                                        {
                                                            IsExpanded = true,
                                                            IsVisible = () => ToleranceSettingsBindable != null
                                                        });

        public override string IconResource => "CloudIcon";

        /// <summary>
        /// The tolerance bindable is refreshed before the base refresh, and HasColorValues is
        /// re-raised afterwards because it is computed on each read and not stored.
        /// </summary>
        public override void ProcessorRefresh()
        {
            (ToleranceSettingsBindable as IRefreshable)?.ProcessorRefresh();
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(HasColorValues));
        }

        /// <summary>
        /// Only a visible cloud hides the scan passes of the bundle that computed it; auto-hidden
        /// clouds leave them as they are.
        /// </summary>
        public override void OnComputed()
        {
            base.OnComputed();
            if (VisibilityState == VisibilityState.Visible)
            {
                var cloudBundle = Toy.GetMyIComputable() as CloudBundle;
                if (cloudBundle != null)
                {
                    ((CloudBundleViewModel)Facade.ViewModelForToy(cloudBundle))?.HideScanPassesUsedInComputation();
                }
            }
        }


        /// <summary>
        /// Returns null when the cloud can't have regional values, or when the computation is not a
        /// Toy or its view model does not provide colorization settings; callers below handle that
        /// null with ?. except the tolerance members.
        /// </summary>
        public IProvideColorizationSettingsViewModel GetColorizationSettingsProvider()
        {
            if (!Toy.CanHaveRegionalValues())
            {
                return null;
            }

            IComputable computation = Toy.GetMyIComputable();
            return Facade.ViewModelForToy(computation as Toy) as IProvideColorizationSettingsViewModel;
        }

        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable => GetColorizationSettingsProvider()
            ?.ToleranceSettingsBindable;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false,
            PreferedTemplate = "ColorizerTemplate", Group = Group.Colorization)]
        public IColorizerBindable ColorizerBindable => ToleranceSettingsBindable?.ColorizerBindable;

        [Property(Group.None, false, 30, "TextEntryLabelLeft")]
        public UlongValue PointCount
        {
            get
            {
                if (_pointCount == null)
                {
                    _pointCount = new UlongValue(() => Facade, () => Strings.Points,
                        DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Toy.ComputePointCount()
                    };
                }
                return _pointCount;
            }
        }

        /// <summary>
        /// Statistics come from the toy's regional values, and each value is flagged by the
        /// tolerance taken from the colorization provider at check time.
        /// </summary>
        public StatisticsBindable SummaryStatisticsBindable => _summaryStatisticsBindable ?? (_summaryStatisticsBindable =
            new StatisticsBindable(Facade, () => Toy.ComputeRegionalValueStatistics(),
                val => GetToleranceDouble.IsOutsideTolerance(val)));

        /// <summary>
        /// Point-size slider limited to 0 through 0.1 with a fixed step of 0.001, so from the
        /// default 0.01 one step up gives 0.011 and the full range is 100 steps.
        /// </summary>
        [Property(Group.None, true, 20, "ToyLengthValueSlider")]
        public LengthIterator CloudPointSizeDisplayProperty
        {
            get
            {
                if (_cloudPointSizeDisplayProperty == null)
                {
                    var lengthValue = new LengthValue(
                        () => Facade,
                        () => Strings.Point_Size,
                        DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => _cloudPointSize,
                        CommandWhenChanged =
                            value =>
                                new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_cloudPointSize"), Toy,
                                    toyVm => toyVm, value),
                        MinValue = 0,
                        MaxValue = 0.1,
                        VisibilityCheck = () => Toy.GetCloudBundleThatContainsMe() == null,
                    };

                    // Iterator steps build the same field-setting command but execute it at once
                    // with Do rather than returning it.
                    _cloudPointSizeDisplayProperty = new LengthIterator(Facade, lengthValue, value =>
                    {
                        var setSizeDisplayCommand = new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_cloudPointSize"), Toy,
                            toyVm => toyVm, value);

                        setSizeDisplayCommand.Do();
                    })
                    {StepSizeFunction = value => 0.001};
                }

                return _cloudPointSizeDisplayProperty;
            }
        }

        [Property(Group.None, true, 30, null, CompositeGroup.None, false, PreferedTemplate = "TextEntryLabelLeft")]
        public TextValue Timestamp
        {
            get
            {
                if (_timestamp == null)
                {
                    _timestamp = new TextValue(() => Facade, () => Strings.Measurement_Time,
                        DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Toy.TimeStamp?.ToString(CultureInfo.CurrentCulture),
                        VisibilityCheck = () => Toy.GetMyIComputable() == null
                    };
                }
                return _timestamp;
            }
        }

        public bool HasColorValues => Toy.CanHaveRegionalValues();

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Order = 10, Intersectable = true, PreferedTemplate = "ToyColorTemplate")]
        public override ColorBindable ColorBindable
        {
            get
            {
                if (_colorBindable == null)
                {
                    _colorBindable = GetColorDisplayProperty(false, () => !HasColorValues,
                        () => Strings.Use_Default, () => _usingSpecialColor);
                }
                return _colorBindable;
            }
        }

        /// <summary>
        /// Drops NaN entries, so values 1.0, NaN, 2.0 give a list of 1.0 and 2.0; returns null when
        /// the toy returns no value list.
        /// </summary>
        public List<double> GetValuesForColor()
        {
            var cloud = Toy;
            var values = cloud.GetAllValues();
            var filteredValues = values?.Where(v => !double.IsNaN(v));
            return filteredValues?.ToList();
        }

        /// <summary>
        /// Without tolerance settings the result is a default Color struct rather than a colorized
        /// value.
        /// </summary>
        public Color GetColor(double val)
        {
            var colorizerBindable = ToleranceSettingsBindable;
            return colorizerBindable?.Colorizer.GetColor(val) ?? new Color();
        }

        public IList<Color> GetColors(IList<double> vals)
        {
            return ToleranceSettingsBindable?.Colorizer.GetColors(vals) ?? new List<Color>();
        }

        /// <summary>
        /// Zero when no colorizer is reachable.
        /// </summary>
        public long GetColorRevision()
        {
            return ToleranceSettingsBindable?.Colorizer.RevisionLevel ?? 0L;
        }

        /// <summary>
        /// The template is picked on first access and cached, so it reflects whether tolerance
        /// settings existed at that moment.
        /// </summary>
        public override ICalloutInformation CalloutInfo =>
            _calloutInfo ?? (_calloutInfo = new CloudToyCalloutInformation(Toy,
                ToleranceSettingsBindable != null
                    ? "RegionalValueStatisticsCalloutTemplate"
                    : "CloudToyCalloutTemplate"));

        public ToleranceDouble GetToleranceDouble => GetColorizationSettingsProvider().GetToleranceDouble;

        public void SetToleranceDouble(ToleranceDouble newTolerance)
        {
            GetColorizationSettingsProvider().SetToleranceDouble(newTolerance);
        }
    }

    public class CloudToyCalloutInformation : PhysicalToyCalloutInformation
    {
        public CloudToyCalloutInformation(PhysicalToy theToy, string template)
            : base(theToy, template)
        {
        }

        /// <summary>
        /// Anchors the callout on the middle point by index, transformed into world coordinates;
        /// returns null for an invalid toy or when no point comes back.
        /// </summary>
        public override NVector GetAnchor()
        {
            if (!Toy.Valid)
            {
                return null;
            }

            var theCloud = (CloudToy) Toy;
            // Integer division picks the middle index: 1001 points give index 500, and 0 points
            // ask for index 0.
            var points = theCloud.GetPointsByIndex(new List<ulong> {theCloud.ComputePointCount()/2});
            if (!points.Any())
            {
                return null;
            }


            var p = theCloud.GetCloudToWorldOrIdentity() * points.First();
            return p.GetNVector();
        }
    }
}
