/*
 * Backs a frame-from-axes panel with three input slots (primary, secondary and origin), each made
 * of a toggle button that runs a selection prompt and a list of the inputs already collected. All
 * state lives in the shared FrameConstructionViewModel: the buttons read and write its prompt
 * flags, the workflows fill its toy's buckets, and the lists read its bucket properties. Every
 * display value is created on first access and re-reads the view model through lambdas, so a toy
 * or bucket replaced later is picked up without rebuilding.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Bindables {
    public class FrameConstructionFromAxesBindable : RefreshableVmBase {
        /// <summary>
        /// Holds the prompt flags, the toy and the buckets this class reads and writes; none of
        /// them is copied here.
        /// </summary>
        private readonly FrameConstructionViewModel _frameConstructionVm;
        private readonly IFacade _facade;

        public FrameConstructionFromAxesBindable(IFacade facade, FrameConstructionViewModel frameConstructionVm) {
            _facade = facade;
            _frameConstructionVm = frameConstructionVm;
        }

        /// <summary>
        /// The pressed state is bound both ways to InPrimaryPrompt: DataSource reads it and
        /// StateChanged writes the new state back. The workflow lists the bucket-clearing step
        /// ahead of the selection step, so a pick starts from an emptied primary bucket; both steps
        /// look the toy up through lambdas when they run.
        /// </summary>
        private PromptToggleButtonValue _pickPrimaryInput;
        [Property(Group.FrameFeature, false, 0010, "FrameInputButtonTemplate")]
        public PromptToggleButtonValue PickPrimaryInput => _pickPrimaryInput ?? (_pickPrimaryInput = new PromptToggleButtonValue(() => _facade?.PromptingManager, () => Strings.Primary, () => Strings.Pick, DisplayPropertyTooltip.None, HorizontalAlignment.Right) {
            DataSource = () => _frameConstructionVm.InPrimaryPrompt,
            StateChanged = state => _frameConstructionVm.InPrimaryPrompt = state,
            Workflow = () => new PromptWorkflow(_facade, new List<IPromptStep> {
                    new ClearInputBucketStep(() => _frameConstructionVm.Toy.GetPrimaryBucket()),
                    new SelectInputsForFrameFromAxesStep(() => _frameConstructionVm.Toy, () => _frameConstructionVm.Toy.GetPrimaryBucket(), () => Strings.SelectPrimaryFeaturesPrompt)
                },
            () => Strings.SelectFramePrimaryAxisFeatures),
            EnabledCheck = () => _frameConstructionVm.IsAlignmentActive,
        });

        /// <summary>
        /// Lists only the Cubby children of the primary bucket's toy, each wrapped with the same
        /// alignment check that enables the pick button; yields null when the bucket, its toy or
        /// its children are missing.
        /// </summary>
        private CollectionValue<InputWrapperItem> _primaryInputs;
        [Property(Group.FrameFeature, false, 0020, "FrameInputListTemplate")]
        public CollectionValue<InputWrapperItem> PrimaryInputs => _primaryInputs ?? (_primaryInputs = new CollectionValue<InputWrapperItem>(() => {
            var toys = _frameConstructionVm.PrimaryBucket?.GetToy();
            return toys?.Children?.OfType<Cubby>().Select(c => new InputWrapperItem(c, () => _frameConstructionVm.IsAlignmentActive));
        }, () => null, true, Strings.Primary_Input));

        /// <summary>
        /// Mirrors the primary button for the secondary bucket and InSecondaryPrompt, with its own
        /// prompt strings.
        /// </summary>
        private PromptToggleButtonValue _pickSecondaryInput;
        [Property(Group.FrameFeature, false, 0030, "FrameInputButtonTemplate")]
        public PromptToggleButtonValue PickSecondaryInput => _pickSecondaryInput ?? (_pickSecondaryInput = new PromptToggleButtonValue(() => _facade.PromptingManager, () => Strings.Secondary, () => Strings.Pick, DisplayPropertyTooltip.None, HorizontalAlignment.Right) {
            DataSource = () => _frameConstructionVm.InSecondaryPrompt,
            StateChanged = state => _frameConstructionVm.InSecondaryPrompt = state,
            Workflow = () => new PromptWorkflow(_facade, new List<IPromptStep> {
                new ClearInputBucketStep(() => _frameConstructionVm.Toy.GetSecondaryBucket()),
                new SelectInputsForFrameFromAxesStep(() => _frameConstructionVm.Toy, () => _frameConstructionVm.Toy.GetSecondaryBucket(), () => Strings.SelectSecondaryFeaturesPrompt)
            },
                () => Strings.SelectFrameSecondaryAxisFeatures),
            EnabledCheck = () => _frameConstructionVm.IsAlignmentActive,
        });

        /// <summary>
        /// Same projection as PrimaryInputs, applied to SecondaryBucket.
        /// </summary>
        private CollectionValue<InputWrapperItem> _secondaryInputs;
        [Property(Group.FrameFeature, false, 0030, "FrameInputListTemplate")]
        public CollectionValue<InputWrapperItem> SecondaryInputs => _secondaryInputs ?? (_secondaryInputs = new CollectionValue<InputWrapperItem>(() => {
            var toys = _frameConstructionVm.SecondaryBucket?.GetToy();
            return toys?.Children?.OfType<Cubby>().Select(c => new InputWrapperItem(c, () => _frameConstructionVm.IsAlignmentActive));
        }, () => null, true, Strings.Secondary_Input));

        /// <summary>
        /// Drives the origin bucket through InTertiaryPrompt, so the origin slot shares the
        /// tertiary prompt flag and tertiary prompt strings.
        /// </summary>
        private PromptToggleButtonValue _pickOriginInput;
        [Property(Group.FrameFeature, false, 0040, "FrameInputButtonTemplate")]
        public PromptToggleButtonValue PickOriginInput => _pickOriginInput ?? (_pickOriginInput = new PromptToggleButtonValue(() => _facade.PromptingManager, () => Strings.Origin_Teritiary, () => Strings.Pick, DisplayPropertyTooltip.None, HorizontalAlignment.Right) {
            DataSource = () => _frameConstructionVm.InTertiaryPrompt,
            StateChanged = state => _frameConstructionVm.InTertiaryPrompt = state,
            Workflow = () => new PromptWorkflow(_facade, new List<IPromptStep> {
                new ClearInputBucketStep(() => _frameConstructionVm.Toy.GetOriginBucket()),
                new SelectInputsForFrameFromAxesStep(() => _frameConstructionVm.Toy, () => _frameConstructionVm.Toy.GetOriginBucket(), () => Strings.SelectTertiaryFeaturePrompt)
            },
            () => Strings.SelectFrameTertiaryOriginFeatures),
            EnabledCheck = () => _frameConstructionVm.IsAlignmentActive,
        });

        /// <summary>
        /// Same projection as PrimaryInputs, applied to OriginBucket; Select is deferred, so each
        /// enumeration builds fresh wrapper items.
        /// </summary>
        private CollectionValue<InputWrapperItem> _originInputs;
        [Property(Group.FrameFeature, false, 0050, "FrameInputListTemplate")]
        public CollectionValue<InputWrapperItem> OriginInputs => _originInputs ?? (_originInputs = new CollectionValue<InputWrapperItem>(() => {
            var toys = _frameConstructionVm.OriginBucket?.GetToy();
            return toys?.Children?.OfType<Cubby>().Select(c => new InputWrapperItem(c, () => _frameConstructionVm.IsAlignmentActive));
        }, () => null, true, Strings.Origin_Input));
    }
}
