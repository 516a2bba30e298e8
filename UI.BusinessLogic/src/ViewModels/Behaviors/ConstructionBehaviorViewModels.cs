/*
 * Builds the view-model side of a construction's behaviour. The generic base holds the facade, the
 * construction, its behaviour, and a settings view model that each subclass supplies through
 * CreateSettings. Serialization keeps only the settings (and, for geometric behaviours, the
 * minimum-coverage pair). After deserializing, RestoreContext must run to reattach the facade,
 * construction and behaviour before the other members are used. ProcessorRefresh passes a refresh
 * from the fit bindables down to the settings and then to the base. The geometric subclasses only
 * fix the behaviour type and forward both constructors.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.BusinessLogic.ViewModels.Toys.PlayToys;
using UI.Interfaces.Data;
using Type = GARSALIA.Data.Metrology.Criteria.Type;

namespace UI.BusinessLogic.ViewModels.Behaviors
{
    /// <summary>
    /// The view model of a construction's behaviour (how the feature is made): the construction,
    /// its behaviour, the behaviour's settings view model and the criteria it reports by default.
    /// </summary>
    [Serializable]
    public abstract class ConstructionBehaviorViewModel<TBehavior, TSettingsVm> : RefreshableVmBase, ISerializable, IConstructionBehaviorViewModelBase<TSettingsVm>
        where TBehavior : ConstructionBehavior
        where TSettingsVm : class, IConstructionBehaviorSettingsViewModel
    {
        /// <summary>
        /// Null after deserialization until RestoreContext sets it, so members that use it check
        /// for null first.
        /// </summary>
        protected IFacade _facade;
        private TSettingsVm _settings;

        /// <summary>
        /// CreateSettings runs last because the subclass overrides read _facade, Toy and Behavior,
        /// which must already be set.
        /// </summary>
        protected ConstructionBehaviorViewModel(TBehavior behavior, IFacade facade, Construction toy)
        {
            _facade = facade;
            Toy = toy;
            Behavior = behavior;
            _settings = CreateSettings();
        }

        /// <summary>
        /// Only the settings come back from the stream; Toy, Behavior and _facade stay null until
        /// RestoreContext.
        /// </summary>
        protected ConstructionBehaviorViewModel(SerializationInfo info, StreamingContext context)
        {
            info.GetValue(nameof(Settings), out _settings);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Settings), _settings);
        }

        public Construction Toy { get; private set; }

        public TBehavior Behavior { get; private set; }

        public ConstructionBehavior ConstructionBehavior => Behavior;

        public TSettingsVm Settings => _settings;

        /// <summary>The settings view model for this behaviour; null when it has none.</summary>
        protected abstract TSettingsVm CreateSettings();

        /// <summary>
        /// Reattaches a deserialized view model to its construction. Settings that came back from
        /// the stream are given the new context, and missing ones are created.
        /// </summary>
        public virtual void RestoreContext(IFacade facade, Construction toy)
        {
            _facade = facade;
            Toy = toy;
            // If the construction's actual behaviour is not a TBehavior, Behavior becomes null.
            Behavior = toy.GetActualBehavior() as TBehavior;
            // Settings are null when nothing was stored or CreateSettings returned none; in that
            // case they are built anew from the restored context.
            if (_settings == null)
            {
                _settings = CreateSettings();
            }
            else
            {
                _settings.RestoreContext(facade, toy, Behavior);
            }
        }

        /// <summary>
        /// By default every behaviour reports the global default criteria; subclasses may narrow
        /// this.
        /// </summary>
        public virtual GarsaliaThreadSafeDictionary<Type, bool> GetDefaultCriteria() => CriteriaSetViewModel.GlobalDefaultCriteria();

        /// <summary>
        /// Play-list steps that measure this construction are skipped for good unless the
        /// behaviour is made by a method that needs measuring in the actions panel.
        /// </summary>
        public void UpdateShouldAlwaysSkipInActionsPanel()
        {
            // Does nothing before the context is restored or when the behaviour did not match
            // TBehavior.
            if (_facade == null || Toy == null || Behavior == null)
            {
                return;
            }
            // Steps are always skipped unless the behaviour evaluates to at least one listed
            // method. For example, if the list holds one method and the behaviour evaluates to it,
            // alwaysSkip is false and the steps stay optional.
            var alwaysSkip = !ConstructionBehaviorViewModelFactory.ConstructionMethodsThatDontSkipInActionsPanel.Any(Behavior.EvaluatesToMethod);
            // Matches by reference, so only the measurement steps that target this very
            // construction instance are updated.
            foreach (var step in _facade.AllToyViewModelsOfType<PlayMeasurementTargetViewModel>().Where(vm => ReferenceEquals(vm.MeasurementTarget, Toy)))
            {
                step.AlwaysSkip = alwaysSkip;
            }
        }

        /// <summary>
        /// Refreshes the settings before the base refresh runs; null settings are skipped.
        /// </summary>
        public override void ProcessorRefresh()
        {
            _settings?.ProcessorRefresh();
            base.ProcessorRefresh();
        }
    }

    /// <summary>The behaviour view model of a construction that has no specific one.</summary>
    [Serializable]
    public class GenericConstructionBehaviorViewModel : ConstructionBehaviorViewModel<ConstructionBehavior, IConstructionBehaviorSettingsViewModel>
    {
        public GenericConstructionBehaviorViewModel(ConstructionBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy)
        {
        }

        protected GenericConstructionBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// A geometric behaviour gets the same per-kind settings that the geometry view model
        /// builds; any other behaviour gets the plain settings view model.
        /// </summary>
        protected override IConstructionBehaviorSettingsViewModel CreateSettings() =>
            Behavior is GeometryBehavior geometry
                ? GeometryConstructionBehaviorViewModel<GeometryBehavior>.CreateGeometrySettings(_facade, Toy, geometry)
                : new ConstructionBehaviorSettingsViewModel<ConstructionBehavior>(_facade, Toy, Behavior);
    }

    /// <summary>
    /// The behaviour view model of a geometric feature: fit summary and details, whether
    /// cloud-extraction settings and fit results apply, and the minimum coverage.
    /// </summary>
    [Serializable]
    public class GeometryConstructionBehaviorViewModel<TBehavior> : ConstructionBehaviorViewModel<TBehavior, IGeometryBehaviorSettingsViewModel>, IGeometryConstructionBehaviorViewModel
        where TBehavior : ConstructionBehavior
    {
        /// <summary>
        /// Both bindables are built lazily on first read, so they are not serialized and are
        /// rebuilt after deserialization.
        /// </summary>
        private FitSummaryBindable _fitSummaryBindable;
        private ConstructionFitDetailsBindable _fitDetailsBindable;
        /// <summary>
        /// These two values are part of the serialized state, written after the base's settings.
        /// </summary>
        private double _minCoverageValue;
        private bool _useMinCoverageValue;

        public GeometryConstructionBehaviorViewModel(TBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy)
        {
        }

        /// <summary>
        /// The base constructor restores the settings first; then the two coverage values are read
        /// by the same names that GetObjectData wrote.
        /// </summary>
        protected GeometryConstructionBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue(nameof(MinCoverageValue), out _minCoverageValue);
            info.GetValue(nameof(UseMinCoverageValue), out _useMinCoverageValue);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(MinCoverageValue), _minCoverageValue);
            info.AddValue(nameof(UseMinCoverageValue), _useMinCoverageValue);
        }

        /// <summary>
        /// A behaviour that is not geometric yields no settings, so Settings stays null;
        /// RestoreContext calls this again and still gets null.
        /// </summary>
        protected override IGeometryBehaviorSettingsViewModel CreateSettings() =>
            Behavior is GeometryBehavior geometry ? CreateGeometrySettings(_facade, Toy, geometry) : null;

        /// <summary>The settings view model made for each kind of geometric behaviour.</summary>
        public static IGeometryBehaviorSettingsViewModel CreateGeometrySettings(IFacade facade, Construction toy, GeometryBehavior behavior)
        {
            // The first matching case wins. A behaviour that matches none of the listed types gets
            // the generic geometry settings view model.
            switch (behavior)
            {
                case CircleBehavior circle: return new CircleBehaviorSettingsViewModel(facade, toy, circle);
                case ConeBehavior cone: return new ConeBehaviorSettingsViewModel(facade, toy, cone);
                case CylinderBehavior cylinder: return new CylinderBehaviorSettingsViewModel(facade, toy, cylinder);
                case EllipseBehavior ellipse: return new EllipseBehaviorSettingsViewModel(facade, toy, ellipse);
                case LineBehavior line: return new LineBehaviorSettingsViewModel(facade, toy, line);
                case ParaboloidBehavior paraboloid: return new ParaboloidBehaviorSettingsViewModel(facade, toy, paraboloid);
                case PlaneBehavior plane: return new PlaneBehaviorSettingsViewModel(facade, toy, plane);
                case PointBehavior point: return new PointBehaviorSettingsViewModel(facade, toy, point);
                default: return new GeometryBehaviorSettingsViewModel<GeometryBehavior>(facade, toy, behavior);
            }
        }

        /// <summary>
        /// Looked up again on each use from the construction's view model; it is null when there is
        /// no construction or its view model does not supply a linear tolerance.
        /// </summary>
        private IHaveLinearToleranceValue ToleranceProvider => Toy?.GetViewModel(_facade) as IHaveLinearToleranceValue;

        /// <summary>
        /// The summary reads Toy.LastFitResults through a delegate each time. A value counts as out
        /// of tolerance only when a tolerance provider exists and reports it outside; with no
        /// provider it is never flagged.
        /// </summary>
        public FitSummaryBindable FitSummaryBindable => _fitSummaryBindable ?? (_fitSummaryBindable =
            new FitSummaryBindable(_facade, () => Toy?.LastFitResults, val => ToleranceProvider?.GetToleranceDouble.IsOutsideTolerance(val) == true));

        /// <summary>
        /// Takes Toy and the tolerance provider as they are at the first read and keeps them
        /// afterwards.
        /// </summary>
        public ConstructionFitDetailsBindable FitDetailsBindable => _fitDetailsBindable ?? (_fitDetailsBindable =
            new ConstructionFitDetailsBindable(_facade, Toy, ToleranceProvider));

        /// <summary>
        /// False when there is no behaviour; true only when it evaluates to extraction from a
        /// cloud.
        /// </summary>
        public bool ShowCloudExtractionSettings => Behavior?.EvaluatesToMethod(ConstructionMethod.ExtractFromCloud) == true;

        /// <summary>
        /// The output properties and the fit details both depend only on whether a fit result
        /// exists.
        /// </summary>
        public bool ShowFitResultsOutputProperties => Toy?.LastFitResults != null;

        public bool ShowFitDetails => Toy?.LastFitResults != null;

        public double MinCoverageValue
        {
            get => _minCoverageValue;
            // Raises the change on every set, even when the value is unchanged;
            // UseMinCoverageValue works the same way.
            set
            {
                _minCoverageValue = value;
                RaisePropertyChanged(nameof(MinCoverageValue));
            }
        }

        public bool UseMinCoverageValue
        {
            get => _useMinCoverageValue;
            set
            {
                _useMinCoverageValue = value;
                RaisePropertyChanged(nameof(UseMinCoverageValue));
            }
        }

        /// <summary>
        /// Refreshes only the bindables that have already been built, re-announces the three flags
        /// that depend on the fit, then lets the base refresh the settings.
        /// </summary>
        public override void ProcessorRefresh()
        {
            _fitSummaryBindable?.ProcessorRefresh();
            _fitDetailsBindable?.ProcessorRefresh();
            RaisePropertyChanged(nameof(ShowCloudExtractionSettings));
            RaisePropertyChanged(nameof(ShowFitResultsOutputProperties));
            RaisePropertyChanged(nameof(ShowFitDetails));
            base.ProcessorRefresh();
        }
    }

    /// <summary>
    /// Each concrete behaviour view model only fixes TBehavior; both constructors are forwarded
    /// unchanged.
    /// </summary>
    [Serializable]
    public class CylinderBehaviorViewModel : GeometryConstructionBehaviorViewModel<CylinderBehavior>
    {
        public CylinderBehaviorViewModel(CylinderBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        /// <summary>
        /// The protected constructor is the one ISerializable deserialization calls; without it the
        /// type could not be read back.
        /// </summary>
        protected CylinderBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class EllipseBehaviorViewModel : GeometryConstructionBehaviorViewModel<EllipseBehavior>
    {
        public EllipseBehaviorViewModel(EllipseBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected EllipseBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LineBehaviorViewModel : GeometryConstructionBehaviorViewModel<LineBehavior>
    {
        public LineBehaviorViewModel(LineBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected LineBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ParaboloidBehaviorViewModel : GeometryConstructionBehaviorViewModel<ParaboloidBehavior>
    {
        public ParaboloidBehaviorViewModel(ParaboloidBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected ParaboloidBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlaneBehaviorViewModel : GeometryConstructionBehaviorViewModel<PlaneBehavior>
    {
        public PlaneBehaviorViewModel(PlaneBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected PlaneBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Slot, sphere and torus get their settings from whatever CreateGeometrySettings returns for
    /// their behaviour type.
    /// </summary>
    [Serializable]
    public class SlotBehaviorViewModel : GeometryConstructionBehaviorViewModel<SlotBehavior>
    {
        public SlotBehaviorViewModel(SlotBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected SlotBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SphereBehaviorViewModel : GeometryConstructionBehaviorViewModel<SphereBehavior>
    {
        public SphereBehaviorViewModel(SphereBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected SphereBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TorusBehaviorViewModel : GeometryConstructionBehaviorViewModel<TorusBehavior>
    {
        public TorusBehaviorViewModel(TorusBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected TorusBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PointBehaviorViewModel : GeometryConstructionBehaviorViewModel<PointBehavior>
    {
        /// <summary>
        /// Like the others, this constructor passes the point behaviour to the geometric base,
        /// which picks settings by the behaviour's runtime type.
        /// </summary>
        public PointBehaviorViewModel(PointBehavior behavior, IFacade facade, Construction toy) : base(behavior, facade, toy) { }
        protected PointBehaviorViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
