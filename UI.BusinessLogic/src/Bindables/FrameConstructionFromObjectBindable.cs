/*
 * Backs a frame-construction panel where the user picks an object input and an optional origin
 * input, and then sees what was picked. Each of the four properties builds its value object on
 * first read and caches it. The ordering numbers in their attributes (10, 20, 30, 40) put each
 * pick button directly before its list. The values hold lambdas rather than snapshots, so every
 * read goes back to the shared FrameConstructionViewModel for the prompt flags, the bucket
 * contents and whether alignment is active.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class FrameConstructionFromObjectBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly FrameConstructionViewModel _frameConstructionVm;
        /// <summary>
        /// Cached on first read of PickObjectInput; the same instance is returned afterwards.
        /// </summary>
        private PromptToggleButtonValue _pickObjectInput;
        /// <summary>
        /// Cached on first read of ObjectInputs; its item source is re-run each time the collection
        /// is queried, not captured once.
        /// </summary>
        private CollectionValue<InputWrapperItem> _objectInputs;
        private PromptToggleButtonValue _pickOriginInput;
        private CollectionValue<InputWrapperItem> _originInputs;
        
        public FrameConstructionFromObjectBindable(
            IFacade facade,
            FrameConstructionViewModel frameConstructionVm)
        {
            _facade = facade;
            _frameConstructionVm = frameConstructionVm;
        }

        [Property(Group.FrameFeature, false, 10, PropertyTemplate.FrameInputButtonTemplate, CompositeGroup.None)]
        public PromptToggleButtonValue PickObjectInput
        {
            get
            {
                if (_pickObjectInput == null)
                {
                    // The toggle state is read from and written back to InPrimaryPrompt, so the
                    // button and the view model share a single flag instead of each keeping its
                    // own.
                    _pickObjectInput = new PromptToggleButtonValue(() => _facade?.PromptingManager, () => Strings.Object, () => Strings.Pick)
                    {
                        DataSource = () => _frameConstructionVm.InPrimaryPrompt,
                        StateChanged = (state) => _frameConstructionVm.InPrimaryPrompt = state,
                        Workflow = () => new PromptWorkflow(
                            _facade,
                            new List<IPromptStep>
                            {
                                new ClearInputBucketStep(() => _frameConstructionVm.Toy.GetPrimaryBucket()),
                                new AddToFrameWizardObjectInputBucketStep(() => _frameConstructionVm.Toy)},
                            () => Strings.SelectObjectForFrame),
                        EnabledCheck = () => _frameConstructionVm.IsAlignmentActive
                    };
                }

                return _pickObjectInput;
            }
        }

        [Property(Group.FrameFeature, false, 20, PropertyTemplate.FrameInputListTemplate , CompositeGroup.None)]
        public CollectionValue<InputWrapperItem> ObjectInputs
        {
            get
            {
                // ReSharper disable once InvertIf
                if (_objectInputs == null)
                {
                    // Lists the Cubby children of the primary bucket's toy, each wrapped with the
                    // same alignment-active check. The null-conditional chain ends the whole
                    // expression as null when the bucket, its toy or its children are null, so an
                    // empty selection yields null rather than throwing.
                    _objectInputs = new CollectionValue<InputWrapperItem>(
                        () => _frameConstructionVm.PrimaryBucket
                            ?.GetToy()
                            ?.Children
                            ?.OfType<Cubby>()
                            .Select((c) => new InputWrapperItem(c, () => _frameConstructionVm.IsAlignmentActive)),
                        () => null,
                        true,
                        Strings.Primary_Input);
                }

                return _objectInputs;
            }
        }

        [Property(Group.FrameFeature, false, 30, PropertyTemplate.FrameInputButtonTemplate, CompositeGroup.None)]
        public PromptToggleButtonValue PickOriginInput
        {
            get
            {
                if (_pickOriginInput == null)
                {
                    // Same shape as PickObjectInput, but tied to the origin bucket and the
                    // InTertiaryPrompt flag. The label marks this input as optional.
                    _pickOriginInput = new PromptToggleButtonValue(() => _facade.PromptingManager, () => Strings.Origin__Optional_, () => Strings.Pick)
                    {
                        DataSource = () => _frameConstructionVm.InTertiaryPrompt,
                        StateChanged = (state) => _frameConstructionVm.InTertiaryPrompt = state,
                        Workflow = () => new PromptWorkflow(
                            _facade,
                            new List<IPromptStep>
                            {
                                new ClearInputBucketStep(() => _frameConstructionVm.Toy.GetOriginBucket()),
                                new AddToFrameWizardOriginInputBucketStep(() => _frameConstructionVm.Toy)},
                            () => Strings.SelectOriginForFrame),
                        EnabledCheck = () => _frameConstructionVm.IsAlignmentActive
                    };
                }

                return _pickOriginInput;
            }
        }

        [Property(Group.FrameFeature, false, 40, PropertyTemplate.FrameInputListTemplate , CompositeGroup.None)]
        public CollectionValue<InputWrapperItem> OriginInputs
        {
            get
            {
                // ReSharper disable once InvertIf
                if (_originInputs == null)
                {
                    // Mirrors ObjectInputs, but reads from OriginBucket. It gives null when no
                    // origin has been picked.
                    _originInputs = new CollectionValue<InputWrapperItem>(
                        () => _frameConstructionVm.OriginBucket
                            ?.GetToy()
                            ?.Children
                            ?.OfType<Cubby>()
                            .Select((c) => new InputWrapperItem(c, () => _frameConstructionVm.IsAlignmentActive)),
                        () => null,
                        true,
                        Strings.Origin_Input);
                }

                return _originInputs;
            }
        }
    }
}
