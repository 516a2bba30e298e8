/*
 * Presents one residual contributor of an alignment: its linear and angular fit results, its three
 * weights with include checkboxes, and a button that deletes it. Every displayed value is built
 * lazily on first read and pulls its data through delegates from the current Summary or from
 * InnerWeight, so nothing is copied out at construction. InnerWeight finds the weight toy among
 * the contributor cubby's children, or falls back to one cached placeholder. User edits become
 * InsertOrUpdateWeightCommand or DeleteCommand instances given the facade, while UpdateSummary
 * swaps the summary and ProcessorRefresh re-raises change notifications.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// View model for one residual contributor of an alignment. It shows the linear and angular fit
    /// results and edits the weight child stored under the contributor's cubby.
    /// </summary>
    [Serializable]
    public class ResidualContributorSummaryBindable : RefreshableVmBase
    {
        /// <summary>
        /// The alignment that owns the contributor, not the contributor toy itself. It is handed to
        /// every weight command as the fourth argument, while the contributor's own toy and cubby
        /// come from Summary.ResidualCubbyToyPair.
        /// </summary>
        private readonly Alignment        _toy;
        /// <summary>
        /// Shared by every child bindable, command and view model lookup built here, so all of them
        /// act on the same facade.
        /// </summary>
        private readonly IFacade          _facade;
        /// <summary>
        /// Created once on first read of LinearResults and kept for the life of this object. It
        /// re-reads Summary through its delegate, so a new summary does not need a new instance.
        /// </summary>
        private          FitSummaryBindable   _linearResults;
        /// <summary>
        /// Follows the same lazy, single-instance pattern as the linear results and is built by
        /// AngleResults.
        /// </summary>
        private          AngularFitResultsBindable _angularResults;
        /// <summary>
        /// Placeholder weight returned when the contributor cubby has no weight child yet. It keeps
        /// a single instance so bound values stay stable.
        /// </summary>
        private          WeightToyLinearAngular    _dummy; //Used only when a report is attempted to be viewed without alingment being run
        /// <summary>
        /// Cache for ContributorVm, compared by reference against the summary's current toy on
        /// every read.
        /// </summary>
        private IToyViewModel            _contributorVm;
        /// <summary>
        /// The six weight fields form three include/value pairs, one per weight property. Each is
        /// created on first read. Its OnUserChanged lambda reads BuildingValue back from the same
        /// field, which is assigned by then because the lambda only runs on a user change after
        /// creation.
        /// </summary>
        private          BoolValue                   _includeOverallWeight;
        /// <summary>
        /// Example: with OverallWeight at 0.5, unchecking the overall box writes 0.0. That disables
        /// this field and the four angular and linear controls, and checking the box again writes
        /// 1.0, not 0.5.
        /// </summary>
        private          UnitlessValue               _overallweight;
        /// <summary>
        /// The angular include box and value are disabled once the overall weight is within 1e-14
        /// of 0. For example, overall 0 with angular 2.0 shows the angular box checked, because 2.0
        /// is nonzero, but greyed out.
        /// </summary>
        private          BoolValue                   _includeAngularWeight;
        private          UnitlessValue               _angularweight;
        /// <summary>
        /// The strings passed to the commands, "OverallWeight", "AngularWeight" and "LinearWeight",
        /// are the same names as the InnerWeight properties each pair's DataSource reads, so a pair
        /// reads and writes the same weight.
        /// </summary>
        private          BoolValue                   _includeLinearWeight;
        private          UnitlessValue               _linearWeight;
        /// <summary>
        /// Supplied by the owner and used unchanged as the remove button's EnabledCheck, so this
        /// class never decides on its own whether removal is allowed.
        /// </summary>
        private readonly Func<bool>                  _canRemoveItem;
        /// <summary>
        /// Given each linear fit value and expected to return true when that value lies outside
        /// tolerance. It is passed straight to FitSummaryBindable.
        /// </summary>
        private readonly Func<double, bool>          _isOutsideLinearTolerance;
        /// <summary>
        /// Angular counterpart, passed straight to AngularFitResultsBindable.
        /// </summary>
        private readonly Func<double, bool>          _isOutsideAngularTolerance;
        /// <summary>
        /// Backing field for the remove button, created once on first read of OnRemoveFeature.
        /// </summary>
        private          ButtonValue                 _onRemoveFeature;

        /// <summary>
        /// summary must not be null, because its WeightUsed is dereferenced below and a null
        /// summary throws NullReferenceException. The Func arguments are only stored here; they are
        /// called later by the bindables and the button.
        /// </summary>
        public ResidualContributorSummaryBindable(Alignment toy, ResidualContributorSummary summary, IFacade facade,
                                                   RelationshipAlignmentSettingsBindable settings,
                                                   Func<bool> canRemoveItem,
                                                   Func<double, bool> isOutsideLinearTolerance,
                                                   Func<double, bool> isOutsideAngularTolerance)
        {
            _facade    = facade;
            _canRemoveItem = canRemoveItem;
            _isOutsideLinearTolerance  = isOutsideLinearTolerance;
            _isOutsideAngularTolerance = isOutsideAngularTolerance;
            // Only references are stored. No bindable or command exists until one of the lazy
            // properties is first read.
            _toy       = toy;
            Summary    = summary;
            Settings   = settings;

            // Makes sure WeightUsed is never null for the bindings and results that read it.
            if (summary.WeightUsed == null)
            {
                // The replacement is stored on the summary, not as a child of the cubby, so
                // InnerWeight does not find it and still falls back to the placeholder.
                summary.WeightUsed = new WeightToyLinearAngular();
            }
        }

        /// <summary>
        /// Prefers the first weight toy found among the cubby's children. Once a real one exists,
        /// the placeholder is discarded.
        /// </summary>
        private WeightToyLinearAngular InnerWeight
        {
            // Evaluated on every access. Each DataSource, EnabledCheck and OnUserChanged read
            // scans the cubby's children again, so a weight child added by a command is found on
            // the next read without extra bookkeeping.
            get
            {
                // Only the first child whose toy is a WeightToyLinearAngular counts. Later ones
                // are ignored, and children with other toys are skipped by OfType.
                WeightToyLinearAngular innerWeight = Summary.ResidualCubbyToyPair.cubby
                                                            .GetChildren().Select(c => c.GetToy())
                                                            .OfType<WeightToyLinearAngular>()
                                                            .FirstOrDefault();
                // A null here means no child carries a weight toy, and the placeholder path below
                // supplies values so the bindings still have something to read.
                if (innerWeight != null)
                {
                    // Dropping the cached placeholder means that if the real weight child later
                    // disappears, a fresh placeholder is built rather than the old one being
                    // reused.
                    _dummy = null;
                    return innerWeight;
                }
                // The placeholder is named after the contributor plus the weight suffix. Writes to
                // it go through InsertOrUpdateWeightCommand, which receives the cubby.
                return _dummy ?? (_dummy = new WeightToyLinearAngular {Name = Summary.ResidualCubbyToyPair.toy.Name + Strings._Weight});
            }
        }

        /// <summary>
        /// Needs a non-null Summary, because the getter dereferences Summary.ResidualCubbyToyPair
        /// without a ?. guard.
        /// </summary>
        public IToyViewModel ContributorVm
        {
            get
            {
                // Rebuilt only when the summary now points at a different toy, for example after
                // UpdateSummary.
                if (_contributorVm == null || _contributorVm.GetToy() != Summary.ResidualCubbyToyPair.toy)
                {
                    // Rebuilt only when the toy differs by reference. A read that finds the same
                    // toy returns the cached view model.
                    _contributorVm = Summary.ResidualCubbyToyPair.toy.GetViewModel(_facade);
                }

                return _contributorVm;
            }
        }

        private RelationshipAlignmentSettingsBindable Settings { get; }
        /// <summary>
        /// Reads false when Summary is null, so a missing summary shows as invalid instead of
        /// throwing.
        /// </summary>
        public bool IsFeatureValid => Summary?.IsValid ?? false;

        /// <summary>
        /// The value is read lazily through a delegate, so a later Summary replacement is picked up
        /// without recreating the bindable.
        /// </summary>
        [Refreshable]
        public FitSummaryBindable LinearResults
            => _linearResults ?? (_linearResults = new FitSummaryBindable(_facade,
                                                                          () => Summary?.SummaryResultsLinear,
                                                                          _isOutsideLinearTolerance));

        /// <summary>
        /// Empty or null angular results are passed as null before YieldList, rather than as an
        /// empty list.
        /// </summary>
        [Refreshable]
        public AngularFitResultsBindable AngleResults
            => _angularResults ?? (_angularResults = new AngularFitResultsBindable(_facade,
                                                                                   () => (AreAngularResultsInvalid
                                                                                              ? null
                                                                                              : Summary
                                                                                                 ?.SummaryResultsAngular)
                                                                                      .YieldList(),
                                                                                   _isOutsideAngularTolerance));

        /// <summary>
        /// Hidden only when the list exists but is empty. A null list keeps the section visible.
        /// </summary>
        public bool HideAngularResults => Summary?.SummaryResultsAngular != null &&
                                          Summary.SummaryResultsAngular.Count == 0;

        /// <summary>
        /// Follows the same rule as HideAngularResults: a list of 0 linear results hides the
        /// section, while a null list keeps it visible.
        /// </summary>
        public bool HideLinearResults => Summary?.SummaryResultsLinear != null && Summary.SummaryResultsLinear.Count == 0;

        /// <summary>
        /// True for both null and empty, unlike HideLinearResults. A null list therefore gives
        /// invalid true but hide false.
        /// </summary>
        private bool AreLinearResultsInvalid
            => Summary?.SummaryResultsLinear == null || Summary.SummaryResultsLinear.Count == 0;

        /// <summary>
        /// AngleResults reads this each time its delegate runs, so the null-or-empty check always
        /// follows the current Summary.
        /// </summary>
        private bool AreAngularResultsInvalid
            => Summary?.SummaryResultsAngular == null || Summary.SummaryResultsAngular.Count == 0;

        /// <summary>
        /// Checked means the weight is nonzero, using 1e-14 as the zero tolerance. Toggling writes
        /// 1.0 or 0.0, so re-checking resets any custom value to 1.
        /// </summary>
        [Refreshable]
        public BoolValue IncludeOverallWeight
            => _includeOverallWeight ?? (_includeOverallWeight = new BoolValue(() => Strings.Overall_Weight,
                                                                               DisplayPropertyTooltip.None)
                                                                 {
                                                                     DataSource
                                                                         = () => Math.Abs(InnerWeight.OverallWeight) >
                                                                                 1e-14,
                                                                     OnUserChanged
                                                                         = () => new InsertOrUpdateWeightCommand(_facade,
                                                                                  InnerWeight,
                                                                                  Summary.ResidualCubbyToyPair.cubby,
                                                                                  _toy,
                                                                                  "OverallWeight",
                                                                                  _includeOverallWeight
                                                                                     .BuildingValue ? 1.0 : 0.0)
                                                                 });

        /// <summary>
        /// Editable only while the overall weight is nonzero. Setting it to 0 disables this field
        /// and the linear and angular controls below.
        /// </summary>
        [Refreshable]
        public UnitlessValue OverallWeight
            => _overallweight ?? (_overallweight = new UnitlessValue(() => _facade,
                                                                     () => Strings.Overall_Weight,
                                                                     DisplayPropertyTooltip.None,
                                                                     false,
                                                                     -1)
                                                   {
                                                       DataSource    = () => InnerWeight.OverallWeight,
                                                       MinValue      = 0.0,
                                                       OnUserChanged = () => new InsertOrUpdateWeightCommand(_facade,
                                                                                InnerWeight,
                                                                                Summary.ResidualCubbyToyPair.cubby,
                                                                                _toy,
                                                                                "OverallWeight",
                                                                                _overallweight.BuildingValue),
                                                       EnabledCheck  = () => !InnerWeight.OverallWeight.IsZeroWithinTolerance(1e-14)
                                                   });

        /// <summary>
        /// Depends on the overall weight, so it is disabled whenever the overall weight is zero.
        /// </summary>
        [Refreshable]
        public BoolValue IncludeAngularWeight
            => _includeAngularWeight ?? (_includeAngularWeight = new BoolValue(() => Strings.Angular_Weight,
                                                                               DisplayPropertyTooltip.None)
                                                                 {
                                                                     DataSource
                                                                         = () => Math.Abs(InnerWeight.AngularWeight) >
                                                                                 1e-14,
                                                                     OnUserChanged
                                                                         = () => new InsertOrUpdateWeightCommand(_facade,
                                                                                  InnerWeight,
                                                                                  Summary.ResidualCubbyToyPair.cubby,
                                                                                  _toy,
                                                                                  "AngularWeight",
                                                                                  _includeAngularWeight.BuildingValue
                                                                                      ? 1.0
                                                                                      : 0.0),
                                                                     EnabledCheck
                                                                         = () => !InnerWeight.OverallWeight.IsEqualWithinTolerance(0.0, 1e-14)
                                                                 });

        /// <summary>
        /// Requires both the angular weight and the overall weight to be nonzero. Unchecking the
        /// include box therefore locks the field at 0.
        /// </summary>
        [Refreshable]
        public UnitlessValue AngularWeight
            => _angularweight ?? (_angularweight = new UnitlessValue(() => _facade,
                                                                     () => Strings.Angular_Weight,
                                                                     DisplayPropertyTooltip.None,
                                                                     false,
                                                                     -1)
                                                   {
                                                       DataSource    = () => InnerWeight.AngularWeight,
                                                       MinValue      = 0.0,
                                                       OnUserChanged = () => new InsertOrUpdateWeightCommand(_facade,
                                                                                InnerWeight,
                                                                                Summary.ResidualCubbyToyPair.cubby,
                                                                                _toy,
                                                                                "AngularWeight",
                                                                                _angularweight.BuildingValue),
                                                       EnabledCheck
                                                           = () => !InnerWeight.AngularWeight.IsEqualWithinTolerance(0.0, 1e-14) &&
                                                                   !InnerWeight.OverallWeight.IsEqualWithinTolerance(0.0, 1e-14)
                                                   });

        /// <summary>
        /// Toggling writes 1.0 or 0.0, the same as the other include flags.
        /// </summary>
        [Refreshable]
        public BoolValue IncludeLinearWeight
            => _includeLinearWeight ?? (_includeLinearWeight = new BoolValue(() => Strings.Distance_Weight,
                                                                             DisplayPropertyTooltip.None)
                                                               {
                                                                   DataSource    = () => Math.Abs(InnerWeight.LinearWeight) > 1e-14,
                                                                   OnUserChanged = () => new InsertOrUpdateWeightCommand(_facade,
                                                                                                                         InnerWeight,
                                                                                                                         Summary
                                                                                                                            .ResidualCubbyToyPair
                                                                                                                            .cubby,
                                                                                                                         _toy,
                                                                                                                         "LinearWeight",
                                                                                                                         _includeLinearWeight
                                                                                                                            .BuildingValue
                                                                                                                             ? 1.0
                                                                                                                             : 0.0),
                                                                   EnabledCheck = () => !InnerWeight.OverallWeight.IsEqualWithinTolerance(0.0, 1e-14)
                                                               });

        /// <summary>
        /// Requires both the linear weight and the overall weight to be nonzero.
        /// </summary>
        [Refreshable]
        public UnitlessValue LinearWeight
            => _linearWeight ?? (_linearWeight = new UnitlessValue(() => _facade,
                                                                   () => Strings.Distance_Weight,
                                                                   DisplayPropertyTooltip.None,
                                                                   false,
                                                                   -1)
                                                 {
                                                     DataSource    = () => InnerWeight.LinearWeight,
                                                     MinValue      = 0.0,
                                                     OnUserChanged = () => new InsertOrUpdateWeightCommand(_facade,
                                                                              InnerWeight,
                                                                              Summary.ResidualCubbyToyPair.cubby,
                                                                              _toy,
                                                                              "LinearWeight",
                                                                              _linearWeight.BuildingValue),
                                                     EnabledCheck
                                                         = () => !InnerWeight.LinearWeight.IsEqualWithinTolerance(0.0, 1e-14) &&
                                                                 !InnerWeight.OverallWeight.IsEqualWithinTolerance(0.0, 1e-14)
                                                 });

        /// <summary>
        /// The public setter lets callers swap the summary without any change notifications, and
        /// UpdateSummary is the path that also refreshes. Every lazy child reads this property
        /// through a delegate, so none of them keeps an older summary.
        /// </summary>
        public ResidualContributorSummary Summary { get; set; }

        /// <summary>
        /// Replaces the summary and refreshes all bindings. The lazily created children read
        /// Summary through delegates, so they follow the new summary.
        /// </summary>
        public void UpdateSummary(ResidualContributorSummary summary)
        {
            // Assigned before the refresh so the notifications and delegates already see the new
            // summary. In the reverse order the refresh would run against the old data.
            Summary = summary;
            ProcessorRefresh();
        }

        /// <summary>
        /// Deletes the contributor's cubby. Whether the button is enabled is decided by the
        /// delegate supplied by the owner.
        /// </summary>
        [Refreshable]
        public ButtonValue OnRemoveFeature
            => _onRemoveFeature ?? (_onRemoveFeature = new ButtonValue(() => Strings.Remove_Feature,
                                                                   () => Strings.Remove_Feature,
                                                                   DisplayPropertyTooltip.None,
                                                                   HorizontalAlignment.Left)
                                                                   {
                                                                       OnUserClicked = () => new DeleteCommand(_facade,
                                                                                               Summary
                                                                                                  .ResidualCubbyToyPair
                                                                                                  .cubby.Yield()),
                                                                       EnabledCheck = _canRemoveItem
                                                                   });

        /// <summary>
        /// Raises change notifications for the computed properties that are not covered by the base
        /// refresh.
        /// </summary>
        public override void ProcessorRefresh()
        {
            // The base refresh runs first. The names raised after it are the computed properties
            // of this class that carry no [Refreshable] attribute.
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(Summary));
            RaisePropertyChanged(nameof(IsFeatureValid));
            RaisePropertyChanged(nameof(HideAngularResults));
            RaisePropertyChanged(nameof(HideLinearResults));
            RaisePropertyChanged(nameof(AreLinearResultsInvalid));
            RaisePropertyChanged(nameof(AreAngularResultsInvalid));
            // Raising ContributorVm makes bindings re-read its getter, which is where the cached
            // view model is replaced when the summary now points at a different toy.
            RaisePropertyChanged(nameof(ContributorVm));
        }
    }
}
