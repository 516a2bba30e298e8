/*
 * Serves as the view model for a points-to-points best-fit alignment. It builds its settings, fit
 * details, fit summary and inputs lazily, and also acts as a measurement target, a colorization
 * and tolerance provider, and a vector group settings provider. Only the tolerance settings
 * bindable and the vector group settings are written by GetObjectData and read back by the
 * serialization constructor. After deserialization, Restore reattaches the tolerance bindable to
 * the facade, this view model and a lookup for the vector group view model. ToleranceState is
 * recomputed on every read and announced again after each ProcessorRefresh.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.Fitting.Geometry;
using UI.BusinessLogic.Bindables;
using GARSALIA.GraphicsPanes;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    [Serializable]
    public class PointsToPointsAlignmentViewModel :
        AlignmentToyViewModel,
        IMeasurementTargetViewModel,
        IProvideColorizationSettingsViewModel,
        IHaveLinearToleranceValue,
        IVectorGroupSettingsProvider
    {
        #region const
        /// <summary>
        /// These keys must match between GetObjectData and the serialization constructor, or the
        /// saved values will not be found.
        /// </summary>
        private const string ToleranceSettingsBindableKey = "ToleranceSettingsBindable";
        private const string VectorSettingsBindableKey = "VectorSettings";
        #endregion


        #region fields
        private ContainerDetail _colorizationGroup;
        private FitSummaryAlignmentBindable _fitSummaryAlignmentBindable;
        private PointToPointBestFitSettingsBindable _pointToPointBindable;
        private ErrorSetVecBestFitBindable _fitDetailsBindable;
        private BestFitInputsBindable _bestFitInputs;
        private VectorGroupSettings _vectorGroupSettings;
        protected VectorGroupBindable _vectorGroupBindable;
        private IToleranceSettingsBindable _toleranceSettingsBindable;
        #endregion

        #region container properties

        [Container(Group.Points, Group.None, MappingConstants.DefaultPriority, Order = 10)]
        public ContainerDetail PointsContainer { get; } = new ContainerDetail
        {
            IsExpanded = true
        };

        /// <summary>
        /// Fills only the two persisted fields; all other backing fields start null and are rebuilt
        /// lazily.
        /// </summary>
        protected PointsToPointsAlignmentViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue<IToleranceSettingsBindable>(ToleranceSettingsBindableKey, out _toleranceSettingsBindable);
            info.GetValue(VectorSettingsBindableKey, out _vectorGroupSettings);
        }

        /// <summary>
        /// Writes the two persisted fields, then lets the base add its own data.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ToleranceSettingsBindableKey, _toleranceSettingsBindable);
            info.AddValue(VectorSettingsBindableKey, _vectorGroupSettings);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// The base restore runs first, then the deserialized tolerance bindable is rebound. The
        /// null-conditional call skips this when no tolerance bindable was saved.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            _toleranceSettingsBindable?.Restore(Facade, this, GetColorizedVectorGroupViewModel);
        }

        public PointsToPointsAlignmentViewModel(Alignment toy, IFacade facade) : base(toy, facade)
        {
        }

        public override string IconResource => "BestFitPointsToPointsIcon";

        #endregion

        #region Colorization Container
        /// <summary>
        /// Unlike PointsContainer, this container is created on first read rather than at
        /// construction.
        /// </summary>
        [Container(Group.Colorization, Group.None, MappingConstants.DefaultPriority, Order = 60)]
        public ContainerDetail ColorizationGroup => _colorizationGroup ?? (_colorizationGroup =
                                                        new ContainerDetail
                                                        {
                                                            IsExpanded = true
                                                        });
        #endregion

        #region process props
        /// <summary>
        /// Forces FitDetailsBindable and Settings into existence first. Results are read from
        /// Toy.LastFitResults at call time.
        /// </summary>
        [Property(Group.Summary, false, 0, "AlignmentFitSummaryTemplate")]
        public FitSummaryAlignmentBindable FitSummaryAlignmentBindable =>
            _fitSummaryAlignmentBindable ??
            (_fitSummaryAlignmentBindable = new FitSummaryAlignmentBindable(
                Facade,
                Toy,
                FitDetailsBindable,
                Settings,
                () => Toy.LastFitResults,
                val => GetToleranceDouble.IsOutsideTolerance(val)));

        [Drillable(Group.None)]
        public PointToPointBestFitSettingsBindable Settings =>
            _pointToPointBindable ?? (_pointToPointBindable = new PointToPointBestFitSettingsBindable(Facade, Toy.YieldList()));

        [Property(Group.Details, false, 0, "BestFitErrorSetVecTemplate")]
        public ErrorSetVecBestFitBindable FitDetailsBindable =>
            _fitDetailsBindable ?? (_fitDetailsBindable = new ErrorSetVecBestFitBindable(Facade, Toy, this));

        [Drillable(Group.Points)]
        public BestFitInputsBindable BestFitInputs =>
            _bestFitInputs ?? (_bestFitInputs = new BestFitInputsBindable(Facade, Toy));

        /// <summary>
        /// Fixed answers for the measurement-target contract: no HUD augment, a limit of 0 and a
        /// blank icon template.
        /// </summary>
        public bool HasHudAugment => false;
        public int MeasurementLimit => default(int);
        public IToyViewModel ProjectionPlaneVm => null; // we never have a projection plane
        public string MeasurementTypeIconResource => "BlankControlTemplate";

        /// <summary>
        /// A HighTol within 1e-14 of zero counts as "no tolerance", which leaves two states
        /// depending on whether any measurements exist. Otherwise the checks run in order: no
        /// measurements, an invalid computation, then the maximum fit error. For example, with
        /// HighTol 0.05, 12 measurements and a valid computation, a result Max of 0.08 gives
        /// OutOfTolerance if IsOutsideTolerance(0.08) returns true. Null LastFitResults falls
        /// through to InTolerance.
        /// </summary>
        public MeasurementTargetToleranceState ToleranceState =>
            DoubleExtensionMethods.IsZeroWithinTolerance(Toy.Behavior.Settings.Tolerance.HighTol, 1e-14)
                ? Toy.GetMeasurementCount() <= 0 ? MeasurementTargetToleranceState.NoTolNoMeasurements
                                                                        : MeasurementTargetToleranceState.MeasurementsNoTol
                : Toy.GetMeasurementCount() <= 0 ? MeasurementTargetToleranceState.TolNoMeasurements
                : !Toy.ComputationValid ? MeasurementTargetToleranceState.TolInsufficientMeasurements
                : Toy.LastFitResults != null && Toy.Behavior.Settings.Tolerance.IsOutsideTolerance(Toy.LastFitResults.Max)
                    ? MeasurementTargetToleranceState.OutOfTolerance
                    : MeasurementTargetToleranceState.InTolerance;
        #endregion

        #region vector groups
        /// <summary>
        /// Persisted through serialization; created empty on first read when nothing was saved.
        /// </summary>
        public IVectorGroupSettings VectorGroupSettings => _vectorGroupSettings ??
                                                                      (_vectorGroupSettings = _vectorGroupSettings = new VectorGroupSettings());

        /// <summary>
        /// Built with this view model as its provider.
        /// </summary>
        [Composite(CompositeGroup.VectorGroup, null, 10, true)]
        [Drillable(Group.Vectors)]
        public IVectorGroupBindable VectorGroupBindable => _vectorGroupBindable ?? (_vectorGroupBindable = new VectorGroupBindable(Facade, this));
        #endregion

        #region color props
        /// <summary>
        /// Reading this forces ToleranceSettingsBindable to be created.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "ColorizerTemplate", Group = Group.Colorization)]
        public IColorizerBindable ColorizerBindable => ToleranceSettingsBindable?.ColorizerBindable;

        /// <summary>
        /// The delegate looks up the vector group's view model at each call and gives null when
        /// there is no vector group or the cast fails.
        /// </summary>
        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable => _toleranceSettingsBindable ??
                                                                       (_toleranceSettingsBindable =
                                                                           new ToleranceSettingsBindable(Facade, this, () => Toy.GetVectorGroup()?.GetViewModel(null) as VectorGroupToyViewModel));
        #endregion

        #region overrides
        /// <summary>
        /// Disposes the fit details bindable, if it was ever created, before the base cleanup.
        /// </summary>
        protected override void OnDispose()
        {
            _fitDetailsBindable?.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// ToleranceState is computed, so nothing else signals a change; raising it after the base
        /// refresh lets bindings re-read it.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ToleranceState));
        }
        #endregion

        /// <summary>
        /// Passed to the tolerance bindable by Restore. Each null-conditional step yields null when
        /// there is no toy, no vector group or no colorizable view model.
        /// </summary>
        private IColorizedToyVm GetColorizedVectorGroupViewModel() => Toy?.GetVectorGroup()?.GetViewModel(null) as IColorizedToyVm;
    }
}
