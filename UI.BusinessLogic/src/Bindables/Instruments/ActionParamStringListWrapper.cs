/*
 * Presents a choice among named string options as a SelectableValue built on first access, with
 * option names translated for display and options matched by their string value. Choosing an
 * option in the UI calls SelectParam with the chosen value and then notifies the parent. The
 * option selected at construction is the baseline for Cancel and pending changes. Defaults and
 * comparisons all use the options' string values, not object identity.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Instruments;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables.Instruments
{
    /// <summary>
    /// Wraps an ActionParamStringList based parameter so it can be displayed by UI.  This is a simple parameter that is a list of names
    /// that are associated with string values.  ex.  Threshold Mode
    /// </summary>
    public class ActionParamStringListWrapper : ActionParameterWrapper<ActionParamStringList>
    {
        public Dictionary<ActionParamString, string> _previousValues = new Dictionary<ActionParamString, string>();
        private SelectableValue<ActionParamString> _displayProperty;
        private ActionParamString _startingValue;

        public ActionParamStringListWrapper(IFacade facade, ActionParamStringList actionParameter)
            : base(facade, actionParameter)
        {
            _previousValues = ActionParameter.Modes.ToDictionary(m => m, m => m.value);
            // Read once here; Cancel reselects by this option's value string and PendingChanges
            // compares against it.
            _startingValue = actionParameter.GetSelected();
        }

        private string GetOptionName(object param)
        {
            ActionParamString choice = param as ActionParamString;
            // Returns an empty string when the argument is null or is not an ActionParamString, so
            // the selector always gets a name.
            return (choice as ActionParamString)?.value.Translate() ?? string.Empty;
        }

        private bool CheckOptionEquality(ActionParamString one, ActionParamString two)
        {
            // Two distinct option objects count as the same choice whenever their value strings
            // match.
            return one.value == two.value;
        }

        [Refreshable]
        public SelectableValue<ActionParamString> DisplayProperty => _displayProperty ?? (_displayProperty = new SelectableValue<ActionParamString>(false,
            () => ActionParameter.Modes, () => ActionParameter.GetSelected(), () => Label, DisplayPropertyTooltip.None, () => true, GetOptionName, CheckOptionEquality)
        {
            OnUserChanged = () =>
            {
                // The parameter is selected by value string before UpdateParent runs, so the
                // parent sees the new selection.
                ActionParameter.SelectParam(_displayProperty.CurrentSelection.value);
                UpdateParent();
                return null;
            }
        });

        public override object ExposedParameterValue => DisplayProperty;

        /// <summary>
        /// Compares the selected option's value string with the default string, matching how
        /// SetToDefault selects by that string.
        /// </summary>
        public override bool OtherThanDefault => ActionParameter.GetSelected().value != ActionParameter.defaultValue;

        public override void SetToDefault()
        {
            ActionParameter.SelectParam(ActionParameter.defaultValue);
        }

        protected override void Cancel()
        {
            ActionParameter.SelectParam(_startingValue.value);
        }

        public override bool PendingChanges => ActionParameter.GetSelected().value != _startingValue.value;

        public override bool IsValid => true;
    }
}
