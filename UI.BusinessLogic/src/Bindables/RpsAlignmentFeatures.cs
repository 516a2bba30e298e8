/*
 * Backs the inputs panel of an RPS alignment view model: a list of input wrappers, an Add prompt
 * toggle and a Remove All button. Each GetInputs call keeps the list in step with the alignment's
 * actual bucket. It first drops wrappers whose Cubby has left the bucket, then adds wrappers for
 * new Cubbies whose toy is a Construction, so existing wrapper objects persist across refreshes.
 * The toggle's state lives in InSelectInputsPrompt, and setting it asks the facade to refresh the
 * toggle. Remove All deletes every Cubby in the bucket with a single DeleteCommand.
 */
using System;
using System.Collections.Generic;
using UI.BusinessLogic.ViewModels.Base;
using GARSALIA.Core;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.DisplayProperties;
using UI.Localization;
using UI.Interfaces.Data;
using System.Linq;
using UI.BusinessLogic.Bindables;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.AlignmentUserActions;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class RpsAlignmentFeatures : RefreshableVmBase
    {
        private PromptToggleButtonValue _selectInputs;
        private CollectionValue<RpsAlignmentInput> _inputs;
        private bool _inSelectInputsPrompt;
        private ButtonValue _removeInputs;
        /// <summary>
        /// Mutated in place by SetInputList, so bindings keep holding the same list instance.
        /// </summary>
        private GarsaliaThreadSafeList<RpsAlignmentInput> _inputList;

        public RpsAlignmentViewModel RpsAlignVm { get; set; }

        private static readonly GARSALIA.Logging.ILogIt _logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger(typeof(RpsAlignmentViewModel).Name);

        public RpsAlignmentFeatures(RpsAlignmentViewModel rpsAlignVm, IFacade facade)
        {
            RpsAlignVm = rpsAlignVm;
            Facade = facade;
        }

        public IFacade Facade { get; set; }

        /// <summary>
        /// Syncs only when the list does not exist yet, whereas GetInputs syncs on every call.
        /// </summary>
        public GarsaliaThreadSafeList<RpsAlignmentInput> InputList
        {
            get
            {
                if (null == _inputList)
                {
                    SetInputList();
                }
                return _inputList;
            }
        }

        /// <summary>
        /// If RpsAlignVm or its bucket is null, the list is created empty or left as it is. For
        /// example, with wrappers for A and B and a bucket holding B, C and D, where D's toy is not
        /// a Construction, A is removed and C is added, leaving B and C.
        /// </summary>
        private void SetInputList()
        {
            if (null == _inputList)
            {
                _inputList = new GarsaliaThreadSafeList<RpsAlignmentInput>();
            }

            var actualInputs = RpsAlignVm?.ActualBucket?.Children.OfType<Cubby>().ToList();

            if (actualInputs != null)
            {
                // Iterates over a ToList snapshot so removals do not change the collection being
                // enumerated.
                foreach (var input in _inputList.ToList())
                {
                    if (!actualInputs.Contains(input.CubbyWithWeight))
                    {
                        _inputList.Remove(input);
                    }
                }

                // Taken after the removals, so only the remaining inputs are compared against the
                // bucket.
                var inputsInList = _inputList.Select(c => c.CubbyWithWeight).ToList();

                foreach (var input in actualInputs)
                {
                    if (input != null &&
                        input.GetToy() is Construction &&
                        !inputsInList.Contains(input))
                    {
                        _inputList.Add(new RpsAlignmentInput(input, RpsAlignVm));
                    }
                }
            }
        }

        [Refreshable]
        public CollectionValue<RpsAlignmentInput> Inputs
        {
            get
            {
                if (null == _inputs)
                {
                    // One delegate serves the items, the first-item selector and the visibility
                    // check, so each of them re-syncs the list through GetInputs.
                    var getInputs = (Func<GarsaliaThreadSafeList<RpsAlignmentInput>>)GetInputs;
                    _inputs = new CollectionValue<RpsAlignmentInput>(getInputs,
                        () => getInputs().FirstOrDefault(),
                        false, Strings.Inputs,
                        DisplayPropertyTooltip.None) { VisibilityCheck = () => getInputs().Any() };
                }
                return _inputs;
            }
        }

        public GarsaliaThreadSafeList<RpsAlignmentInput> GetInputs()
        {
            SetInputList();
            return InputList;
        }

        /// <summary>
        /// Uses an as cast, so a Cubby whose toy is not a Construction yields a null entry instead
        /// of being skipped.
        /// </summary>
        public static IEnumerable<Construction> GetToyInputs(Alignment alignment)
        {
            return alignment.GetActualInputBucket().Children.OfType<Cubby>().Select(c => c.GetToy() as Construction);
        }

        public bool InSelectInputsPrompt
        {
            get
            {
                return _inSelectInputsPrompt;
            }
            set
            {
                // The refresh is requested even when the value is unchanged, and Facade must
                // implement IRefreshManager or the cast throws.
                _inSelectInputsPrompt = value;
                ((IRefreshManager)Facade).RequestRefresh(SelectInputs);
            }
        }

        [Refreshable]
        public PromptToggleButtonValue SelectInputs => _selectInputs ??= new PromptToggleButtonValue(
            () => Facade?.PromptingManager, () => Strings.Add, () => Strings.Add,
            DisplayPropertyTooltip.None, HorizontalAlignment.Left)
        {
            DataSource = () => InSelectInputsPrompt,
            StateChanged = state => InSelectInputsPrompt = state,
            Workflow = () =>
            {
                // GetInputPrompts fills this list by reference; a new workflow is built each time
                // Workflow is invoked.
                var inputSteps = new List<IPromptStep>();
                AddRpsAlignUserAction.GetInputPrompts(() => RpsAlignVm.Toy, ref inputSteps);
                return new PromptWorkflow(Facade, inputSteps, () => Strings.Add_Inputs);
            },
            EnabledCheck = () => RpsAlignVm.Toy.Active
        };

        /// <summary>
        /// Returns null when the bucket is missing or has no Cubby children; otherwise each read
        /// builds a new DeleteCommand covering all of those children.
        /// </summary>
        public ICommandBase RemoveAllInputs
        {
            get
            {
                var inputBucket = RpsAlignVm?.ActualBucket;
                var children = inputBucket?.Children?.OfType<Cubby>().ToList();
                if (children?.Any() == true)
                {
                    return new DeleteCommand(Facade, children);
                }

                return null;
            }
        }

        [Refreshable]
        public ButtonValue RemoveAllFeatures => _removeInputs ??= new ButtonValue(null, () => Strings.Remove_All,
            DisplayPropertyTooltip.None, HorizontalAlignment.Stretch)
        {
            OnUserClicked = () => RemoveAllInputs,
            EnabledCheck = () => RpsAlignVm.Toy.Active && RpsAlignVm.ActualBucket.Children.Any()
        };
    }
}
