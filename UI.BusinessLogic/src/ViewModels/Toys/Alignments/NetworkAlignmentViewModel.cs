/*
 * Serves as the view model for a network alignment toy. It exposes the regular fit and the nominal
 * fit, each with its own details and summary, plus three prompt wrappers that choose the
 * instruments, point groups and nominal points the network uses. Every bindable is built on the
 * first read of its property and cached in a backing field, so later reads return the same
 * instance. Both summary bindables share one SettingsBindable. They read their results through
 * delegates, so they see whatever LastFitResults or NominalFitResults holds at the moment they
 * ask.
 */
using System;
using System.Reactive.Concurrency;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Fitting;
using GARSALIA.Instruments;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    /// <summary>
    /// The serialization constructor only forwards to the base, so every backing field is null
    /// after deserialization and is rebuilt on its next read.
    /// </summary>
    [Serializable]
    public class NetworkAlignmentViewModel : AlignmentToyViewModel
    {
        #region backing data
        /// <summary>
        /// Each field stays null until its property is first read; the getter assigns it once with
        /// ??, and nothing here resets it.
        /// </summary>
        private NetworkAlignmentSettingsBindable _settingsBindable;
        private FitSummaryAlignmentBindable _fitSummaryAlignmentBindable;
        private AlignmentNetworkErrorItemsWithItemsBindable _fitDetailsBindable;
        private PromptInputsWrapper _networkAlignmentInputBucket;
        private PromptInputsWrapper _pointInputBucket;
        private AlignmentNetworkNominalFitDetailsBindable _alignmentNetworkNominalFitDetailsBindable;
        private PromptInputsWrapper _nominalInputBucket;
        private FitSummaryAlignmentBindable _nominalFitSummaryAlignmentBindable;
        #endregion

        #region process properties for fit containers
        /// <summary>
        /// Collapsed by default, and given a higher Order than InputsGroup (60 versus 20).
        /// </summary>
        [Container(Group.NominalBestFitDetails, Group.None, MappingConstants.DefaultPriority, Order = 60)]
        public ContainerDetail NominalDetailsGroup { get;} = new ContainerDetail
        {
            IsExpanded = false
        };
        #endregion

        #region process properties for normal fit containers
        [Container(Group.Inputs, Group.None,  MappingConstants.DefaultPriority, Order = 20)]
        public ContainerDetail InputsGroup { get; } = new ContainerDetail
        {
            IsExpanded = true
        };

        // don't currently expose any advanced settings for network alignments
        public override ContainerDetail AdvancedContainer { get; } = new ContainerDetail
        {
            IsExpanded = false,
            IsVisible = () => false
        };
        #endregion

        #region instantiation
        /// <summary>
        /// Restores nothing of its own; the lazy getters recreate all bindables on demand.
        /// </summary>
        protected NetworkAlignmentViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// The toy should be an AlignmentNetwork, because the AlignmentNetwork property below
        /// hard-casts Toy.
        /// </summary>
        public NetworkAlignmentViewModel(Alignment toy, IFacade facade) : base(toy, facade)
        {
        }
        #endregion

        #region process properties

        /// <summary>
        /// Toy.YieldList() wraps the single toy so the settings bindable receives a one-item
        /// sequence.
        /// </summary>
        [Drillable(Group.None)]
        public NetworkAlignmentSettingsBindable SettingsBindable => 
            _settingsBindable ?? (_settingsBindable = new NetworkAlignmentSettingsBindable(Facade, Toy.YieldList()));

        /// <summary>
        /// Uses an as-cast, so a toy that is not an AlignmentNetwork yields a null network here
        /// rather than an exception.
        /// </summary>
        [Property(Group.Details, false, 0, "ErrorItemWithItemsBindableTemplate")]
        public AlignmentNetworkErrorItemsWithItemsBindable FitDetailsBindable =>
            _fitDetailsBindable ?? (_fitDetailsBindable = new AlignmentNetworkErrorItemsWithItemsBindable(Facade, Toy as AlignmentNetwork, this));

        /// <summary>
        /// Reading this forces FitDetailsBindable and SettingsBindable to be created first. The
        /// results delegate re-reads AlignmentNetwork.LastFitResults on every call, so a refit is
        /// picked up without rebuilding the summary.
        /// </summary>
        [Property(Group.Summary, false, 0, "AlignmentFitSummaryTemplate")]
        public FitSummaryAlignmentBindable FitSummaryAlignmentBindable =>
            _fitSummaryAlignmentBindable ?? (_fitSummaryAlignmentBindable = new FitSummaryAlignmentBindable(
                Facade,
                Toy,
                FitDetailsBindable,
                SettingsBindable,
                () => AlignmentNetwork.LastFitResults,
                val => GetToleranceDouble.IsOutsideTolerance(val)));

        #endregion

        #region process properties for nominal CM fit

        /// <summary>
        /// Priority 10 here versus 0 on the nominal summary, both in the NominalBestFitDetails
        /// group.
        /// </summary>
        [Property(Group.NominalBestFitDetails, false, 10, "FitDetailsTemplate")]
        public AlignmentNetworkNominalFitDetailsBindable AlignmentNetworkNominalFitDetailsBindable =>
            _alignmentNetworkNominalFitDetailsBindable ?? (_alignmentNetworkNominalFitDetailsBindable =
                new AlignmentNetworkNominalFitDetailsBindable(Facade, Toy as AlignmentNetwork, this));


        /// <summary>
        /// Mirrors FitSummaryAlignmentBindable but is paired with the nominal details and reads
        /// NominalFitResults. It deliberately reuses the same SettingsBindable instance.
        /// </summary>
        [Property(Group.NominalBestFitDetails, false, 0, "AlignmentFitSummaryTemplate")]
        public FitSummaryAlignmentBindable NominalFitSummaryAlignmentBindable =>
            _nominalFitSummaryAlignmentBindable ?? (_nominalFitSummaryAlignmentBindable = new FitSummaryAlignmentBindable(
                Facade,
                Toy,
                AlignmentNetworkNominalFitDetailsBindable,
                SettingsBindable,
                () => AlignmentNetwork.NominalFitResults,
                val => GetToleranceDouble.IsOutsideTolerance(val)));
        #endregion

        #region misc process properties

        /// <summary>
        /// A hard cast, so it throws InvalidCastException if Toy is not an AlignmentNetwork. The
        /// lambdas above call this property on each use rather than capturing its value.
        /// </summary>
        private AlignmentNetwork AlignmentNetwork => (AlignmentNetwork)Toy;
        #endregion

        #region propmt input bindables

        /// <summary>
        /// GetInstrumentsBucket() runs once, when the wrapper is first built, while the add step
        /// receives a delegate that resolves the network each time it runs. The labels and the
        /// Toy.Active check are delegates too, so they are evaluated when the wrapper uses them.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Group = Group.Inputs, Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper NetworkAlignmentInputBucket => _networkAlignmentInputBucket ?? (_networkAlignmentInputBucket = new PromptInputsWrapper(
                                                                     Facade,
                                                                     AlignmentNetwork.GetInstrumentsBucket().YieldList(),
                                                                     new AddInstrumentsToNetworkAlignmentStep(() => AlignmentNetwork).YieldList(),
                                                                     () => GARSALIA.Data.Metrology.Strings.Instruments,
                                                                     () => Strings.SelectInstrumentsForNetworkAlignmentPrompt,
                                                                     () => Toy.Active));

        /// <summary>
        /// Same pattern for point groups; Order 20 puts it after the instrument inputs (Order 10)
        /// within the Inputs group.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Group = Group.Inputs, Order = 20, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper PointInputBucket => _pointInputBucket ?? (_pointInputBucket = new PromptInputsWrapper(
                                                           Facade,
                                                           AlignmentNetwork.GetPointGroupsBucket().YieldList(),
                                                           new AddPointGroupsToNetworkAlignmentStep(() => AlignmentNetwork).YieldList(),
                                                           () => Strings.Point_Groups,
                                                           () => Strings.ChoosePointGroupsForNetworkPrompt,
                                                           () => Toy.Active));

        /// <summary>
        /// Same pattern for nominal points, Order 30, the last of the three input wrappers.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Group = Group.Inputs, Order = 30, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper NominalInputBucket => _nominalInputBucket ?? (_nominalInputBucket = new PromptInputsWrapper(
                                                           Facade,
                                                           AlignmentNetwork.GetNominalPointsBucket().YieldList(),
                                                           new AddNominalPointGroupsToNetworkAlignmentStep(() => AlignmentNetwork).YieldList(),
                                                           () => Strings.Nominal_Points,
                                                           () => Strings.SelectBundleReferencePoints,
                                                           () => Toy.Active));

        #endregion

        public override string IconResource => "BundleAlignmentIcon";
    }

}
