/*
 * Builds the view-model entries for a points-to-points best-fit alignment: a fixed nominal input
 * list, a moving actual input list, and a button that renames actuals after their nominals. Each
 * entry is created on first read, cached in its field, and built from the facade and alignment
 * given to the constructor. The two input wrappers start from the alignment's nominal and actual
 * input buckets. They edit those buckets through a single SelectBestFitInputsStep and differ only
 * in the nominalBucket flag, labels and prompts. The button is enabled only once the alignment has
 * fit results, and each click produces a RenameActualsForAlignmentCommand.
 */
using UI.Interfaces;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using GARSALIA.Core;
using UI.Localization;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Prompting;
using UI.BusinessLogic.DisplayProperties;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Fixed (nominal) and moving (actual) inputs of a points-to-points best-fit alignment, each
    /// edited through a one-step prompt.
    /// </summary>
    public class BestFitInputsBindable : RefreshableVmBase
    {
        /// <summary>
        /// Shared by both input wrappers, the button and the rename command.
        /// </summary>
        private readonly IFacade _facade;
        /// <summary>
        /// The step lambdas, enabled checks and rename command all read this same alignment when
        /// they run, not when they are built.
        /// </summary>
        public Alignment Alignment { get; }

        public BestFitInputsBindable(IFacade facade, Alignment pointsToPointsAlignment)
        {
            _facade = facade;
            Alignment = pointsToPointsAlignment;
        }

        /// <summary>
        /// The field names are crossed over: this field backs ActualInputs, and _referenceInputs
        /// backs ReferenceInputs.
        /// </summary>
        private PromptInputsWrapper _actualInputs;
        /// <summary>
        /// The Order values 0, 10 and 20 rank the three entries, and both input wrappers use the
        /// same template.
        /// </summary>
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Order = 0, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplate")]
        public PromptInputsWrapper ReferenceInputs
        {
            get
            {
                if (_referenceInputs == null)
                {
                    // nominalBucket: true points the step at the nominal bucket; the actual list
                    // below passes false.
                    var steps = new List<IPromptStep>
                    {
                        new SelectBestFitInputsStep(() => Alignment, nominalBucket: true)
                    };


                    // The initial toys come from the bucket at first read. The label, prompt and
                    // enabled check are passed as functions, so they are evaluated when the
                    // wrapper uses them, for example the wrapper's active state follows
                    // Alignment.Active.
                    _referenceInputs = new PromptInputsWrapper(
                        _facade,
                        Alignment.GetNominalInputBucket().YieldList<Toy>(),
                        steps,
                        () => Strings.NominalsFixedLabel,
                        () => Strings.BestFitReferencesPrompt,
                        () => Alignment.Active);
                }
                return _referenceInputs;
            }
        }

        private PromptInputsWrapper _referenceInputs;
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplate")]
        public PromptInputsWrapper ActualInputs
        {
            get
            {
                if (_actualInputs == null)
                {
                    var steps = new List<IPromptStep>
                    {
                        new SelectBestFitInputsStep(() => Alignment, nominalBucket: false)
                    };

                    _actualInputs = new PromptInputsWrapper(
                        _facade,
                        Alignment.GetActualInputBucket(false).YieldList<Toy>(),
                        steps,
                        () => Strings.ActualsMovingLabel,
                        () => Strings.BestFitActualsPrompt,
                        () => Alignment.Active);
                }
                return _actualInputs;
            }
        }

        private ButtonValue _syncActualNamesWithNominals;
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Order = 20, PreferedTemplate = "ButtonNoLabel")]
        public ButtonValue SyncActualNamesWithNominals
        {
            get
            {
                if (_syncActualNamesWithNominals == null)
                {
                    // The same localized text is passed for both text arguments.
                    _syncActualNamesWithNominals = new ButtonValue(
                       () => Strings.MatchNominalNames,
                       () => Strings.MatchNominalNames,
                       DisplayProperties.DisplayPropertyTooltip.None,
                       DisplayProperties.HorizontalAlignment.Center)
                    {
                        OnUserClicked = () => new RenameActualsForAlignmentCommand(_facade, Alignment),
                        EnabledCheck = () => Alignment.LastFitResults?.Count > 0
                    };
                }
                return _syncActualNamesWithNominals;
            }
        }
    }
}
