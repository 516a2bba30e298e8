/*
 * Gives an inputs wrapper an add-inputs button that is a prompt toggle driven by a workflow
 * factory. The button is built on first access of AddInputs and then cached. Its label falls back
 * to Strings.Add when ButtonLabel is null or returns null. Its on/off state reads and writes
 * AddingInput, and its enabled check is the optional buttonsEnabled delegate also handed to the
 * base.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
    public class ActionInputsWrapper : InputsWrapper
    {
        public ActionInputsWrapper(IFacade facade, Func<IPromptWorkflow> getWorkflow, IEnumerable<Toy> inputBuckets, Func<string> labelName, Func<bool> buttonsEnabled = null)
            :base(facade, inputBuckets, labelName, buttonsEnabled)
        {
            // The workflow is kept as a delegate and handed to the button as is, so the workflow
            // instance is produced by the caller's factory rather than fixed here.
            _getWorkflow = getWorkflow;
        }

        private readonly Func<IPromptWorkflow> _getWorkflow;
        private PromptToggleButtonValue _addInput;

        public override ToggleButtonValue AddInputs
        {
            get
            {
                // All button settings are delegates, so label, state and enablement are re-read on
                // each evaluation even though the button object itself is created once.
                return _addInput ??
                       (_addInput = new PromptToggleButtonValue(() => _facade.PromptingManager,
                                                                  () => _getlabelName?.Invoke(),
                                                                  () => ButtonLabel?.Invoke() ?? Strings.Add,
                                                                  DisplayPropertyTooltip.None,
                                                                  HorizontalAlignment.Right)
                       {
                           Workflow = _getWorkflow,
                           DataSource = () => AddingInput,
                           StateChanged = state => AddingInput = state,
                           EnabledCheck = _buttonsEnabled
                       });
            }
        }
    }
}
