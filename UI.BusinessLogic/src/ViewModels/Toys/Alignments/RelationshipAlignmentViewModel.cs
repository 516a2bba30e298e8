/*
 * Presents a relationship alignment toy to a property-mapped UI: its last constraint state, a
 * per-input residual summary, overall linear and angular fit results, tolerances, and buttons to
 * add or remove measured features. Most members are built lazily on first read and cached in
 * private fields. Their delegates cast Toy.Behavior to AlignmentRelationship on every call, so
 * they reflect the latest solve rather than a snapshot. The two weight-display flags are written
 * and read back through custom serialization and are changed only through
 * SetViewModelPropertyCommand. The remove button's prompting subscription is created together with
 * the button and released in OnDispose.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Permissions;
using System.Runtime.Serialization;
using UI.Interfaces.Data;
using UI.Interfaces.Commands.Base;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands.AlignmentUserActions;
using UI.Localization;
using UI.BusinessLogic.Helpers;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Prompting;
using UI.BusinessLogic.Prompting;
using GARSALIA.Fitting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    /// <summary>
    /// Serializable, with a protected serialization constructor and a GetObjectData override that
    /// must use the same keys for the two weight-display flags.
    /// </summary>
    [Serializable]
    public class RelationshipAlignmentViewModel : AlignmentToyViewModel
    {
        public RelationshipAlignmentViewModel(GARSALIA.Data.Metrology.Alignment toy, IFacade facade)
            : base(toy, facade)
        {
            
        }

        /// <summary>
        /// Deserialization constructor: the base restores its own state first, then the two flags
        /// are read back under the keys that GetObjectData writes.
        /// </summary>
        protected RelationshipAlignmentViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetValue("ShowOverallWeight", out _showTheOverallWeight);
            info.GetValue("ShowComponentWeights", out _showTheComponentWeights);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base state is written first so the base class's entries are stored alongside the two
            // flags added below.
            base.GetObjectData(info, context);

            info.AddValue("ShowOverallWeight", _showTheOverallWeight);
            info.AddValue("ShowComponentWeights", _showTheComponentWeights);
        }

        public override string IconResource => "RelationshipAlignmentIcon";

        //solely to trigger a refresh from the outside to update the constraints
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // LastConstraintSituation is computed on each read and has no backing field, so
            // nothing else announces its change after the processor refreshes.
            RaisePropertyChanged(nameof(LastConstraintSituation));
        }

        /// <summary>
        /// The override only returns the base value; it exists to carry an attribute that hides the
        /// scale factor from this toy's property display.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Hide = true)]
        public override ScaleValue InstrumentScaleFactor => base.InstrumentScaleFactor;

        /// <summary>
        /// Maps a solver outcome to display text. Exactly and over constrained both yield an empty
        /// string, so no message appears, and any value not listed here falls through to
        /// Strings.Unknown.
        /// </summary>
        public static string GetConstraintSituationText(AlignmentRelationship.ConstraintSituation constraintSituation)
        {
            switch (constraintSituation)
            {
                case AlignmentRelationship.ConstraintSituation.ExactlyConstrained:
                case AlignmentRelationship.ConstraintSituation.OverConstrained:
                    return string.Empty;
                case AlignmentRelationship.ConstraintSituation.SolverFailed:
                    return Strings.Solver_Failed;
                case AlignmentRelationship.ConstraintSituation.UnderConstrained:
                    return Strings.Underconstrained;
                case AlignmentRelationship.ConstraintSituation.RedundancyDetected:
                    return Strings.Redundancy_Detected;
                // Unknown means no solve has run yet and shows the shared null text rather than an
                // error.
                case AlignmentRelationship.ConstraintSituation.Unknown:
                    return DisplayTypeBase.NullText;
                default:
                    return Strings.Unknown;
            }
        }

        /// <summary>
        /// Null when the toy's behavior is not an AlignmentRelationship, in which case no situation
        /// is shown.
        /// </summary>
        [Property(Group.Summary, false, 0, Composite = CompositeGroup.RelationshipSummary)]
        public AlignmentRelationship.ConstraintSituation? LastConstraintSituation => (Toy.Behavior as AlignmentRelationship)?.LastConstraintSituation;

        /// <summary>
        /// Returns the view models of the toys held by Cubby children of the MeasuredTargets
        /// bucket. The result is null, not empty, when the toy, the bucket or its Children is null.
        /// </summary>
        public static IEnumerable<IToyViewModel> GetInputs(GARSALIA.Data.Metrology.Alignment toy)
        {
            return toy?.GetPrescribedChildsToy(def.PrescChildTypeIds.MeasuredTargets)?.Children?.OfType<Cubby>()
                ?.Select(c => c.GetToy().GetViewModel());
        }

        /// <summary>
        /// Like GetInputs but for any bucket, yielding each Cubby's toy as IResiduals; an element
        /// is null when that toy does not implement the interface.
        /// </summary>
        public static IEnumerable<IResiduals> GetToyInputs(Toy bucket)
        {
            return bucket?.Children?.OfType<Cubby>()?.Select(c => c.GetToy() as IResiduals);
        }

        [Property(Group.Summary, false, 20, Composite = CompositeGroup.RelationshipSummary)]
        public ButtonValue RemoveAllFeatures
        {
            get
            {
                // Button and subscription are created together on the first read only, so
                // _observer stays null until this getter has run once.
                if (_removeAllFeatures == null)
                {
                    // Enabled only while the toy is active and its MeasuredTargets bucket has at
                    // least one child; a missing bucket gives false through the null-coalescing
                    // check.
                    _removeAllFeatures = new ButtonValue(null,
                        () => Strings.Remove_All,
                        horizontalAlignment: HorizontalAlignment.Stretch)
                    {
                        OnUserClicked = RemoveAllFeaturesClicked,
                        EnabledCheck = () => Toy.Active && (Toy.GetPrescribedChildsToy(def.PrescChildTypeIds.MeasuredTargets)?.Children.Any() ?? false)
                    };

                    // Whenever the prompting manager's PromptingActive changes, the button is
                    // refreshed so its EnabledCheck is evaluated again; inside the lambda
                    // RemoveAllFeatures returns the cached instance.
                    _observer = ((System.ComponentModel.INotifyPropertyChanged)Facade.PromptingManager).ObservePropertyChanged()
                        .Where(args => args.EventArgs.PropertyName == "PromptingActive")
                        .Subscribe(args => Facade.RequestRefresh(RemoveAllFeatures));
                }

                return _removeAllFeatures;
            }
        }

        private ButtonValue _removeAllFeatures;

        /// <summary>
        /// Builds a DeleteCommand over the Cubby children of MeasuredTargets and starts it on the
        /// thread pool without waiting. Returning null means the click handler hands no command
        /// back to its caller.
        /// </summary>
        private ICommandBase RemoveAllFeaturesClicked()
        {
            var cmd = new DeleteCommand(Facade,
                Toy?.GetPrescribedChildsToy(def.PrescChildTypeIds.MeasuredTargets)?.Children?.OfType<Cubby>());

            Task.Run(async () => { await cmd.Run(); });

            return null;
        }

        private IDisposable _observer;

        protected override void OnDispose()
        {
            // The subscription exists only if RemoveAllFeatures was ever read, hence the
            // null-conditional call.
            _observer?.Dispose();

            base.OnDispose();
        }

        private bool _inAddFeaturesPrompt;

        /// <summary>
        /// Backing state for the Add toggle: the toggle reads it through DataSource and writes it
        /// through StateChanged.
        /// </summary>
        public bool InAddFeaturesPrompt
        {
            get => _inAddFeaturesPrompt;

            set
            {
                // No equality check, so every assignment, even of the same value, requests a
                // refresh of the Add button.
                _inAddFeaturesPrompt = value;
                Facade.RequestRefresh(AddFeatures);
            }
        }

        /// <summary>
        /// Prompt toggle that starts a workflow for adding relationship inputs. The workflow
        /// delegate builds a new step list each time it runs, so the steps reflect the toy as it is
        /// at that moment.
        /// </summary>
        [Property(Group.Summary, false, 20, Composite = CompositeGroup.RelationshipSummary)]
        public PromptToggleButtonValue AddFeatures =>
            _addFeatures ?? (_addFeatures = new PromptToggleButtonValue(() => Facade?.PromptingManager, 
                    () => Strings.Add,
                    () => Strings.Add,
                    horizontalAlignment: HorizontalAlignment.Left)
                {
                    DataSource = () => InAddFeaturesPrompt,
                    StateChanged = state => InAddFeaturesPrompt = state,
                    EnabledCheck = () => Toy.Active,
                    Workflow =
                        () =>
                        {
                            var steps = new List<IPromptStep>();
                            // Fills the step list through ref and receives the toy as a delegate
                            // rather than as a value.
                            AddRelationshipAlignmentUserAction.GetRelationshipAddInputs(() => Toy, ref steps);
                            return new PromptWorkflow(Facade,
                                steps, () => Strings.AddRelationships);
                        }
                });

        private PromptToggleButtonValue _addFeatures;

        [Drillable(Group.None)]
        public RelationshipAlignmentSettingsBindable Settings => 
            _settings ?? (_settings = new RelationshipAlignmentSettingsBindable(Facade, Toy));

        private RelationshipAlignmentSettingsBindable _settings;

        /// <summary>
        /// Cache of summary rows, kept between reads so existing row objects are reused instead of
        /// rebuilt; created on the first run of listSource.
        /// </summary>
        private GarsaliaThreadSafeList<ResidualContributorSummaryBindable> InputList { get; set; }

        [Property(Group.Summary, false, 20, Composite = CompositeGroup.RelationshipSummary)]
        public CollectionValue<ResidualContributorSummaryBindable> RelationshipSummary
        {
            get
            {
                if (_relationshipSummary == null)
                {
                    // Reconciles InputList with the current relationship results, matching rows by
                    // the toy in ResidualCubbyToyPair. Example: rows for toys A and B, results for
                    // B (changed) and C gives A removed, B updated in place and a new row appended
                    // for C.
                    Func<IEnumerable<ResidualContributorSummaryBindable>> listSource = () =>
                    {
                        if (InputList == null)
                            InputList = new GarsaliaThreadSafeList<ResidualContributorSummaryBindable>();

                        // A snapshot of the results, so the matching below runs against a fixed
                        // list.
                        var list = (Toy.Behavior as AlignmentRelationship)?.RelationshipResults?.ToList();

                        // When there are no results, for instance because the behavior is not an
                        // AlignmentRelationship, every row is cleared.
                        if (list != null)
                        {
                            // Iterates over a copy because rows are removed from InputList inside
                            // the loop.
                            foreach (var input in InputList.ToList())
                            {
                                var result =
                                    list.FirstOrDefault(c => c.ResidualCubbyToyPair.toy == input.Summary.ResidualCubbyToyPair.toy);

                                if (result == null)
                                    InputList.Remove(input);
                                else if (!result.IsEqual(input.Summary))
                                {
                                    input.UpdateSummary(result);
                                    logger.Debug($"updated summary for {result.ResidualCubbyToyPair.toy}");
                                }
                            }

                            // Taken after the removals, so only results without an existing row
                            // get a new one.
                            var existingSummaries = InputList.Select(i => i.Summary).ToList();

                            foreach (var result in list)
                            {
                                if (existingSummaries.FirstOrDefault(c => 
                                    c.ResidualCubbyToyPair.toy == result.ResidualCubbyToyPair.toy) == null)
                                    InputList.Add(new ResidualContributorSummaryBindable(Toy, result, this.Facade, this.Settings,
                                        canRemoveItem: () => Toy.Active,
                                        isOutsideLinearTolerance: linearVal => GetToleranceDouble.IsOutsideTolerance(linearVal),
                                        isOutsideAngularTolerance: angVal => GetAngularToleranceDouble.IsOutsideTolerance(angVal)));
                            }
                        }
                        else
                            InputList.Clear();

                        return InputList;
                    };

                    // VisibilityCheck calls listSource itself, so each visibility check also
                    // reconciles the rows; the collection is shown only when at least one row
                    // exists.
                    _relationshipSummary = new CollectionValue<ResidualContributorSummaryBindable>(listSource, null, true, Strings.Summary)
                    {
                        VisibilityCheck = () => listSource()?.Any() ?? false
                    };
                }

                return _relationshipSummary;
            }
        }

        /// <summary>
        /// Fit results read the linear and angular results through delegates on each evaluation;
        /// out-of-tolerance flags use the same linear and angular tolerances as the summary rows.
        /// </summary>
        [Drillable(Group.Summary)]
        public LinearAngularFitResultsBindable OverrallFitResults => _overrallFitResults ??
                                                                     (_overrallFitResults =
                                                                         new LinearAngularFitResultsBindable(Facade,
                                                                             Toy,
                                                                             () => (Toy.Behavior as AlignmentRelationship)?.RelationshipLinearResults?.YieldList(),
                                                                             () => (Toy.Behavior as AlignmentRelationship)?.RelationshipAngularResults?.YieldList(),
                                                                             linearResult => GetToleranceDouble.IsOutsideTolerance(linearResult),
                                                                             angleResult => GetAngularToleranceDouble.IsOutsideTolerance(angleResult)));

        private LinearAngularFitResultsBindable _overrallFitResults;

        /// <summary>
        /// Groups the tolerance properties and starts expanded.
        /// </summary>
        [Container(Group.Tolerances, Group.None, MappingConstants.DefaultPriority, null, false, Order = 10)]
        public ContainerDetail TolerancesContainer { get; } = new ContainerDetail() {IsExpanded = true};

        /// <summary>
        /// Exposes the same BoolValue instance as ShowOverallWeight in the Advanced group with its
        /// own template, so both places share state.
        /// </summary>
        [Property(Group.Advanced, false, 0, "RelationshipAlignmentOverallWeightsTemplate")]
        public BoolValue ShowOverallWeightInAdvanced => ShowOverallWeight;

        [Property(Group.Advanced, false, 0, "RelationshipAlignmentComponentWeightsTemplate")]
        public BoolValue ShowComponentWeightsInAdvanced => ShowComponentWeights;

        /// <summary>
        /// Displays _showTheOverallWeight; a change goes through SetViewModelPropertyCommand, which
        /// targets the field by nameof, so renaming the field keeps the command in step.
        /// </summary>
        [Property(Group.Summary, false, 20, Composite = CompositeGroup.RelationshipSummary)]
        public BoolValue ShowOverallWeight =>
            _showOverallWeight ?? (_showOverallWeight =
                new BoolValue(() => Strings.Overall_Weight)
                {
                    DataSource = () => _showTheOverallWeight,
                    CommandWhenChanged =
                        value =>
                            new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_showTheOverallWeight)),
                                Toy, toyVm => toyVm, value)
                });

        /// <summary>
        /// Persisted under "ShowOverallWeight" by GetObjectData and the serialization constructor.
        /// </summary>
        private bool _showTheOverallWeight;
        private BoolValue _showOverallWeight;

        /// <summary>
        /// Same pattern as ShowOverallWeight, applied to the component weights flag.
        /// </summary>
        [Property(Group.Summary, false, 20, Composite = CompositeGroup.RelationshipSummary)]
        public BoolValue ShowComponentWeights => _showComponentWeights ?? (_showComponentWeights =
                                                     new BoolValue(() => Strings.Component_Weights)
                                                     {
                                                         DataSource = () =>
                                                             _showTheComponentWeights,
                                                         CommandWhenChanged =
                                                             value =>
                                                                 new SetViewModelPropertyCommand(Facade,  this.GetPropOrField(nameof(_showTheComponentWeights)), Toy,
                                                                     toyVm => toyVm, value)
                                                     });

        /// <summary>
        /// Persisted under "ShowComponentWeights".
        /// </summary>
        private bool _showTheComponentWeights;

        private BoolValue _showComponentWeights;

        private CollectionValue<ResidualContributorSummaryBindable> _relationshipSummary;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("RelationshipAlignmentViewModel");

        /// <summary>
        /// Accepts every construction: the method always returns true.
        /// </summary>
        public static bool IsConstructionValidForAlignment(Construction con)
        {
            return true;
        }

        /// <summary>
        /// A direct cast, so reading this throws InvalidCastException when the behavior is not an
        /// AlignmentRelationship.
        /// </summary>
        public ToleranceDouble GetAngularToleranceDouble
        {
            get { return ((AlignmentRelationship)Toy.Behavior).TypedSettings.AngularTolerance; }
        }

        /// <summary>
        /// Changes the existing tolerance object in place through Set rather than replacing it, so
        /// delegates that read GetAngularToleranceDouble see the new value.
        /// </summary>
        public void SetAngularTolerance(ToleranceDouble newTolerance)
        {
            GetAngularToleranceDouble.Set(newTolerance);
        }
    }
}
