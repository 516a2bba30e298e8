/*
 * Concrete input wrapper whose AddInputs toggle runs a prompt workflow made of steps the caller
 * supplies. The toggle's state is tied to AddingInput in both directions. DataSource reads it and
 * StateChanged writes it, and the base setter then asks for the toggle to be refreshed. A second
 * constructor accepts a single step.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Attributes;
using UI.Interfaces.Prompting;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class PromptInputsWrapper : InputsWrapper
    {
        /// <summary>
        /// Kept as given, not copied, so every workflow started from the toggle gets the same
        /// sequence.
        /// </summary>
        private readonly IEnumerable<IPromptStep> _promptSteps;

        private PromptToggleButtonValue _addInput;

        public Func<string> PromptLabel { get; set; }

        public PromptInputsWrapper(IFacade facade, IEnumerable<Toy> inputBuckets, IEnumerable<IPromptStep> promptSteps,
            Func<string> labelName, Func<string> promptLabel, Func<bool> buttonsEnabled = null) : base(facade, inputBuckets, labelName, buttonsEnabled)
        {
            PromptLabel = promptLabel;
            _promptSteps = promptSteps;
        }

        /// <summary>
        /// Yield wraps the single step in the sequence form that the main constructor takes.
        /// </summary>
        public PromptInputsWrapper(IFacade facade, IEnumerable<Toy> inputBuckets, IPromptStep promptStep,
            Func<string> labelName, Func<string> promptLabel, Func<bool> buttonsEnabled = null) : this(facade, inputBuckets, promptStep.Yield(), labelName, promptLabel, buttonsEnabled)
        {
        }

        [Refreshable]
        public override ToggleButtonValue AddInputs
        {
            get
            {
                if (_addInput == null)
                {
                    // The button text is ButtonLabel's result when that is set and non-null, and
                    // otherwise Strings.Add. The label comes from the supplier passed to the base
                    // constructor.
                    _addInput = new PromptToggleButtonValue((() => _facade?.PromptingManager),
                        () => _getlabelName?.Invoke(), () => ButtonLabel?.Invoke() ?? Strings.Add,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Right);

                    _addInput.Workflow = () => new PromptWorkflow(_facade, _promptSteps, PromptLabel);
                    _addInput.DataSource = () => AddingInput;
                    // No refresh loop results: the AddingInput setter ignores a state it already
                    // has, and it refreshes the toggle only on a real change.
                    _addInput.StateChanged = state =>
                    {
                        AddingInput = state;
                    };

                    // Uses the same gate as the base class's remove button, which defaults to
                    // always true.
                    _addInput.EnabledCheck = _buttonsEnabled;
                }
                return _addInput;
            }
        }
    }
}
