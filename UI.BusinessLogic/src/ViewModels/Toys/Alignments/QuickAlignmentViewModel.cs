/*
 * View model for an alignment toy: it gives the UI its hardpoint inputs, fit summary, fit details,
 * settings, vector group and colorization bindables. Each bindable is created on first access and
 * kept in a backing field. Serialization saves only the tolerance settings and vector group
 * settings, so the other bindables are rebuilt on demand after loading. A deserialized instance
 * needs Restore called so the saved tolerance settings are reconnected to the facade and the
 * vector group's view model. OnDispose releases only the fit details bindable before handing off
 * to the base class.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands.AlignmentUserActions;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;
using Group = UI.BusinessLogic.Mapping.Group;

namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    [Serializable]
    public class QuickAlignmentViewModel : AlignmentToyViewModel, IProvideColorizationSettingsViewModel,
                                           IHaveLinearToleranceValue, IVectorGroupSettingsProvider
    {
        /// <summary>
        /// Keys shared by GetObjectData and the serialization constructor; changing one without the
        /// other leaves the field unread on load.
        /// </summary>
        private const string ToleranceSettingsBindableKey = "ToleranceSettingsBindable";
        private const string VectorSettingsBindableKey = "VectorSettings";
        #region Binding Properties with lazy evaluation

        private AlignmentFitDetailsBindable _fitDetailsBindable;
        private QuickAlignmentSettingsBindable _settingsBindable;
        private FitSummaryAlignmentBindable _fitSummaryAlignmentBindable;
        private AlignmentFitDetailsBindable _fitDetailsWorstErrors;
        [Container(Group.Hardpoints, Group.None, Order = 10)]
        public ContainerDetail HardpointsContainer { get; } = new ContainerDetail { IsExpanded = true };
        private ContainerDetail _colorizationGroup;
        private PromptInputsWrapper _hardPoints;
        private VectorGroupSettings _vectorGroupSettings;
        protected VectorGroupBindable _vectorGroupBindable;
        private IToleranceSettingsBindable _toleranceSettingsBindable;

        /// <summary>
        /// Only the tolerance and vector settings come back here; every other cached bindable stays
        /// null until its property is first read.
        /// </summary>
        protected QuickAlignmentViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue(ToleranceSettingsBindableKey, out _toleranceSettingsBindable);
            info.GetValue(VectorSettingsBindableKey, out _vectorGroupSettings);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes this class's two fields and then lets the base add its own entries.
            info.AddValue(ToleranceSettingsBindableKey, _toleranceSettingsBindable);
            info.AddValue(VectorSettingsBindableKey, _vectorGroupSettings);
            base.GetObjectData(info, context);
        }

        public override void Restore()
        {
            base.Restore();
            // If no tolerance settings were saved, the null-conditional skips reconnection. The
            // lambda looks up the vector group only when invoked and yields null if there is no
            // vector group or its view model is not an IColorizedToyVm.
            _toleranceSettingsBindable?.Restore(Facade, this, () => Toy.GetVectorGroup()?.GetViewModel() as IColorizedToyVm);
        }

        public QuickAlignmentViewModel([Import] Alignment toy, [Import] IFacade facade) : base(toy, facade)
        {
        }

        public override string IconResource => "QuickAlignmentIcon";

        [Container(Group.Colorization, Group.None, Order = 60)]
        public ContainerDetail ColorizationGroup => _colorizationGroup ?? (_colorizationGroup = new ContainerDetail { IsExpanded = true });

        [Property(Group.None, true, MappingConstants.DefaultPriority, Hide = true)]
        public override ScaleValue InstrumentScaleFactor => base.InstrumentScaleFactor;

        [Property(Group.Hardpoints, false, 0, PreferedTemplate = "IComputableInputsWithNoLabel")]
        public PromptInputsWrapper HardPoints
        {
            get
            {
                // Built only once, so the actual input bucket and prompt steps are captured at
                // first access and reused afterwards.
                if (_hardPoints == null)
                {
                    var promptSteps = new List<IPromptStep>();
                    // The steps are added to the list passed by ref.
                    AddQuickAlignUserAction.GetInputPromptSteps(() => Toy, ref promptSteps);

                    // Labels and the active flag are passed as lambdas, so the wrapper reads
                    // Strings and Toy.Active each time it calls them rather than at construction.
                    _hardPoints = new PromptInputsWrapper(Facade, Toy.GetActualInputBucket().YieldList(), promptSteps,
                                                          () => Strings.Hardpoints, () => Strings.AddHardpoints,
                                                          () => Toy.Active);
                }
                return _hardPoints;
            }
        }

        /// <summary>
        /// Reading this property also creates FitDetailsBindable and SettingsBindable, because the
        /// summary is given those same cached instances. Tolerance checks go through
        /// GetToleranceDouble.IsOutsideTolerance.
        /// </summary>
        [Property(Group.Summary, false, 0, PreferedTemplate = "AlignmentFitSummaryTemplate")]
        public FitSummaryAlignmentBindable FitSummaryAlignmentBindable => _fitSummaryAlignmentBindable ??
                                                                          (_fitSummaryAlignmentBindable =
                                                                              new FitSummaryAlignmentBindable(Facade,
                                                                                  Toy,
                                                                                  FitDetailsBindable,
                                                                                  SettingsBindable,
                                                                                  () => Toy.LastFitResults,
                                                                                  val =>
                                                                                      GetToleranceDouble
                                                                                          .IsOutsideTolerance(val)));

        [Refreshable]
        public AlignmentFitDetailsBindable FitDetailsBindable => _fitDetailsBindable ??
                                                                 (_fitDetailsBindable =
                                                                     new AlignmentFitDetailsBindable(Facade, Toy, this));

        /// <summary>
        /// A second details instance, separate from FitDetailsBindable, with FilterWorst set so it
        /// shows only the worst errors.
        /// </summary>
        [Property(Group.Details, false, 0, PreferedTemplate = "FitDetailsTemplate")]
        public AlignmentFitDetailsBindable FitDetailsWorstErrors
        {
            get
            {
                return _fitDetailsWorstErrors ?? (_fitDetailsWorstErrors =
                                                      new AlignmentFitDetailsBindable(Facade, Toy, this)
                                                      {FilterWorst = true});
            }
        }

        [Drillable]
        public QuickAlignmentSettingsBindable SettingsBindable => _settingsBindable ?? (_settingsBindable =
                                                                                            new QuickAlignmentSettingsBindable(
                                                                                                Facade,
                                                                                                Toy.YieldList()));

        
        /// <summary>
        /// Falls back to new default settings when none were deserialized; the cached instance is
        /// what GetObjectData saves.
        /// </summary>
        public IVectorGroupSettings VectorGroupSettings => _vectorGroupSettings ?? (_vectorGroupSettings = new VectorGroupSettings());

        [Composite(CompositeGroup.VectorGroup, order:10)]
        [Drillable(Group.Vectors)]
        public IVectorGroupBindable VectorGroupBindable => _vectorGroupBindable ?? (_vectorGroupBindable = new VectorGroupBindable(Facade, this));

        /// <summary>
        /// Reading this creates the tolerance settings on first access and returns their colorizer.
        /// </summary>
        [Property(Group.Colorization, true, MappingConstants.DefaultPriority, PreferedTemplate = "ColorizerTemplate")]
        public IColorizerBindable ColorizerBindable => ToleranceSettingsBindable?.ColorizerBindable;

        /// <summary>
        /// Unlike the lambda in Restore, this one casts the vector group's view model to
        /// VectorGroupToyViewModel, giving null for any other type.
        /// </summary>
        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable
         => _toleranceSettingsBindable ?? (_toleranceSettingsBindable =
                                               new ToleranceSettingsBindable(Facade, this, () => Toy.GetVectorGroup()?.GetViewModel() as VectorGroupToyViewModel));

        /// <summary>
        /// The fit details bindable is disposed before the base class's dispose logic runs.
        /// </summary>
        protected override void OnDispose()
        {
            _fitDetailsBindable?.Dispose();
            base.OnDispose();
        }

        #endregion
    }
}
