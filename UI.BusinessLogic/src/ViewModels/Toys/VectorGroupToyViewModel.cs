/*
 * Presents a vector group toy to the UI by supplying its tolerance and colorization settings,
 * vector display settings, summary statistics, fit details and a callout anchored on its vectors.
 * Tolerance settings and vector settings not set on this view model are inherited: tolerance
 * settings from the view model of the toy's computable, vector settings from the first
 * vector-settings ancestor. The tolerance value comes from the construction that makes the toy,
 * keyed by which of that construction's results this group is. Only the two locally set settings
 * objects are serialized, and Restore rebinds the tolerance settings afterwards. Statistics, fit
 * details and callout objects are built lazily on first access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class VectorGroupToyViewModel : ToyViewModel<VectorGroupToy>, IColorizedToyVm, IProvideColorizationSettingsViewModel, IHaveLinearToleranceValue, IExposeToy, IAppearInGraphics, IVectorGroupSettingsProvider, ICalloutProvider
    {
        /// <summary>
        /// Each of these fields is either a local override that falls back to an ancestor when
        /// null, or a cache filled on first access.
        /// </summary>
        VectorGroupFitDetailsBindable _fitDetailsBindable;
        IToleranceSettingsBindable _toleranceSettingsBindable;
        protected VectorGroupToyCalloutInformation _calloutInfo;
        IVectorGroupBindable _vectorGroupBindable;
        IVectorGroupSettings _vectorGroupSettings;
        StatisticsBindable _summaryStatisticsBindable;
        UI.BusinessLogic.DisplayProperties.BoolValue _createCallout;

        /// <summary>
        /// A list to hold primitives so that they may be highlighted
        /// </summary>
        public readonly GarsaliaThreadSafeHashSet<int> VectorHighlightList = new GarsaliaThreadSafeHashSet<int>();

        #region Properties
        [Container(Group.Statistics, Group.None, MappingConstants.DefaultPriority, null, false, Order = 50)]
        public ContainerDetail StatisticsGroup { get; } = new ContainerDetail { IsExpanded = true };

        [Container(Group.Vectors, Group.None, MappingConstants.DefaultPriority, null, false, Order = 100)]
        public ContainerDetail VectorGroupContainer { get; } = new ContainerDetail { IsExpanded = true };

        [Container(Group.Colorization, Group.None, MappingConstants.DefaultPriority, null, false, Order = 150)]
        public ContainerDetail ColorizationContainer { get; } = new ContainerDetail { IsExpanded = true };

        #endregion

        /// <summary>
        /// Reads back the two values that GetObjectData writes, so the key strings must match in
        /// both places; cached objects are rebuilt lazily later.
        /// </summary>
        protected VectorGroupToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetValue("ToleranceSettingsBindable", out _toleranceSettingsBindable);
            info.GetValue("VectorGroupSettingsBindable", out _vectorGroupSettings);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ToleranceSettingsBindable", _toleranceSettingsBindable);
            info.AddValue("VectorGroupSettingsBindable", _vectorGroupSettings);
        }

        /// <summary>
        /// Rebinds the locally held tolerance settings to the facade and this view model; when none
        /// was set locally, the getter defers to the parent instead.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            _toleranceSettingsBindable?.Restore(Facade, this, () => this);
        }

        public VectorGroupToyViewModel(VectorGroupToy toy, UI.Interfaces.Data.IFacade facade)
            : base(toy, facade)
        {
        }

        /// <summary>
        /// These read the effective settings, which may be inherited, and give zero, false or None
        /// when no settings are found anywhere.
        /// </summary>
        public double VectorMagnification => VectorGroupSettings?.Magnification ?? 0;
        public int VectorLineThickness => VectorGroupSettings?.LineThickness ?? 0;
        public VectorGraphicType VectorGraphicType => VectorGroupSettings?.GraphicType ?? VectorGraphicType.None;
        public double SpikeRadius => VectorGroupSettings?.SpikeRadius ?? 0;
        public bool ShowLabels => VectorGroupSettings?.ShowLabels ?? false;

        /// <summary>
        /// gets or sets the tolerance settings for this VectorGroup instance
        /// </summary>
        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable
        {
            get
            {
                // A locally assigned bindable takes precedence over the parent's.
                if (_toleranceSettingsBindable != null)
                {
                    return _toleranceSettingsBindable;
                }
                var computable = Toy.GetMyIComputable(false, true);

                //defer to parent
                return (Facade.ViewModelForToy((GARSALIA.Data.Framework.Toy)computable) as IProvideColorizationSettingsViewModel)
                       ?.ToleranceSettingsBindable;
            }
            set
            {
                // Skips reassigning the same instance so no change notification is raised;
                // assigning null makes the getter defer to the parent again.
                if (value == _toleranceSettingsBindable)
                    return;

                _toleranceSettingsBindable = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets hte tolerance for this VectorGroup instance
        /// </summary>
        public ToleranceDouble GetToleranceDouble
        {
            // The construction's tolerance takes precedence; the settings' tolerance is used only
            // when no construction makes this toy.
            get { return GetToleranceForVectorGroup(Toy) ?? ToleranceSettingsBindable?.Tolerance; }
        }

        /// <summary>
        /// sets the tolerance for this VectorGroup instance
        /// </summary>
        /// <param name="newTolerance"></param>
        public void SetToleranceDouble(ToleranceDouble newTolerance)
        {
            // Updates the existing tolerance object rather than replacing it, and does nothing
            // when no tolerance is found.
            GetToleranceDouble?.Set(newTolerance);
        }

        public static ToleranceDouble GetToleranceForVectorGroup(VectorGroupToy vectorGroupToy)
        {
            //first look for an existing tolerance object that is associated with this particular vectorGroup.
            var construction = vectorGroupToy.GetConstructionWhoMakesMe();
            // Returns null when no construction makes the group, which lets GetToleranceDouble
            // fall back to the tolerance settings.
            if (construction != null)
            {
                var tag = GetCriteriaTagFromVectorGroup(vectorGroupToy);
                return construction.GetOrCreateTolerance(tag);
            }

            return null;
        }

        public static GARSALIA.Data.Metrology.Criteria.Type GetCriteriaTagFromVectorGroup(VectorGroupToy vectorGroupToy)
        {
            // Checks run in this order: first result, then second result, then any other group
            // made by the construction; for example, a group that is the construction's second
            // result gets ConstructionErrorVectors.
            if (vectorGroupToy.GetConstructionWhoMakesMe()?.GetVectorGroupResult1() == vectorGroupToy)
            {
                return GARSALIA.Data.Metrology.Criteria.Type.IdealPositionVectors;
            }
            if (vectorGroupToy.GetConstructionWhoMakesMe()?.GetVectorGroupResult2() == vectorGroupToy)
            {
                return GARSALIA.Data.Metrology.Criteria.Type.ConstructionErrorVectors;
            }
            if (vectorGroupToy.GetConstructionWhoMakesMe() != null)
            {
                return GARSALIA.Data.Metrology.Criteria.Type.GeneralVectorGroup;
            }
            // Not reached from GetToleranceForVectorGroup, which checks for a construction before
            // asking for the tag.
            throw new InvalidOperationException("The vector group is not made by a construction.");
        }

        public override string IconResource { get { return "VectorGroupIcon"; } }

        public List<double> GetValuesForColor()
        {
            // These signed magnitudes are the values that GetColors maps to colors.
            return Toy.GetSignedMagnitudes();
        }

        public IList<Color> GetColors(IList<double> vals)
        {
            // Uses the effective bindable, which may be the parent's, and returns null when none
            // exists.
            var bindable = ToleranceSettingsBindable;
            return bindable?.Colorizer.GetColors(vals);
        }

        public long GetColorRevision()
        {
            // Callers can compare revision levels to detect colorizer changes; 0 when there is no
            // bindable.
            return ToleranceSettingsBindable?.Colorizer.RevisionLevel ?? 0;
        }

        public override void ProcessorRefresh()
        {
            // The tolerance settings are refreshed before the base refresh runs.
            ToleranceSettingsBindable?.ProcessorRefresh();
            base.ProcessorRefresh();
        }

        [Composite(CompositeGroup.VectorGroup)]
        [Drillable(Group.Vectors)]
        public IVectorGroupBindable VectorGroupBindable
        {
            get
            {
                // Falls back to the first ancestor that provides vector settings.
                return _vectorGroupBindable ?? Toy.GetFirstVectorSettingsVmAncestor(Facade)?.VectorGroupBindable;
            }
            set
            {
                if (value == _vectorGroupBindable)
                    return;
                _vectorGroupBindable = value;
                RaisePropertyChanged();
            }
        }

        [Refreshable]
        public IVectorGroupSettings VectorGroupSettings
        {
            get
            {
                return _vectorGroupSettings ?? Toy.GetFirstVectorSettingsVmAncestor(Facade)?.VectorGroupSettings;
            }
            // Assigning null restores inheritance from the ancestor.
            set { _vectorGroupSettings = value; }
        }

        [Composite(CompositeGroup.ComparisonSummary, "VectorGroupStatisticsTemplate", 0, false)]
        [Drillable(Group.Statistics)]
        public StatisticsBindable SummaryStatisticsBindable => _summaryStatisticsBindable ??
                                                               (_summaryStatisticsBindable = new StatisticsBindable(Facade,
                                                                   () => new StatisticsDouble(Toy?.GetSignedMagnitudes()),
                                                                   val => ToleranceSettingsBindable?.SettingsProvider.GetToleranceDouble?.IsOutsideTolerance(val) ?? false));

        #region Callout

        [Property(order: 15, template: "BoolEntryLabelLeft")]
        public UI.BusinessLogic.DisplayProperties.BoolValue CreateCallout => _createCallout ??
                                                                             (_createCallout = GetCreateCalloutBoolValue(Facade, Toy));

        #endregion

        #region Rendering Help
        
        [Property(order: MappingConstants.DefaultPriority, PreferedTemplate = "ColorizerTemplate", Group = Group.Colorization)]
        public IColorizerBindable ColorizerBindable => ToleranceSettingsBindable?.ColorizerBindable;

        #endregion
        [Refreshable]
        public VectorGroupFitDetailsBindable FitDetailsBindable => _fitDetailsBindable ?? (_fitDetailsBindable = new VectorGroupFitDetailsBindable(Facade, Toy, this));

        public override void OnComputed()
        {
            base.OnComputed();
            // Clears the highlighted indices after each computation so highlights from earlier
            // results don't carry over.
            VectorHighlightList.Clear();
        }

        protected override void OnDispose()
        {
            // The fit details are disposed only if they were ever created.
            _fitDetailsBindable?.Dispose();
            base.OnDispose();
        }

        public ICalloutInformation CalloutInfo
        {
            get
            {
                // Built once with a fixed template name and kept for the life of the view model.
                return _calloutInfo ?? (_calloutInfo = new VectorGroupToyCalloutInformation(Toy,
                    "RegionalValueStatisticsCalloutTemplate"));
            }
        }
    }

    /// <summary>
    /// Supplies callout data for a vector group and anchors the callout at the origin of its middle
    /// vector.
    /// </summary>
    public class VectorGroupToyCalloutInformation : CalloutInformation<VectorGroupToy>
    {
        public VectorGroupToyCalloutInformation(VectorGroupToy theToy, string template) : base(theToy)
        {
            Template = template;
        }

        public override string Template { get; }

        public override NVector GetAnchor()
        {
            // An invalid toy or a toy with no vectors has no anchor.
            if (!Toy.Valid) return null;
            var vectors = Toy.Vectors;
            if (!vectors.Any()) return null;

            // For 5 vectors, floor(5/2) gives index 2, the exact middle; for 4 vectors it also
            // gives index 2, the upper of the two middle vectors.
            int index = Convert.ToInt32(Math.Floor((double)vectors.Count / 2));

            return vectors[index].Origin;
        }

        /// <summary>
        /// Always reports data, even when GetAnchor returns null.
        /// </summary>
        public override bool HasCalloutData => true;
    }
}
