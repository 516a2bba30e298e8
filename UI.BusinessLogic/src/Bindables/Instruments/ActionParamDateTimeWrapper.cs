/*
 * Adapts a date-time action parameter for UI binding through a DateTimeValue editor built on first
 * access, which reads the parameter's value and, on user edits, writes the edited value back and
 * notifies the parent. The value read at construction is the baseline for Cancel and for
 * pending-change detection, while reset uses the parameter's own default.
 */
using System;
using GARSALIA.Instruments;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables.Instruments
{
    /// <summary>
    /// Wraps an ActionParamDateTime based parameter so it can be displayed by UI.  The value is valid only when it lies in the future.
    /// </summary>
    public class ActionParamDateTimeWrapper : ActionParameterWrapper<ActionParamDateTime>
    {
        private DateTimeValue _displayProperty;
        /// <summary>
        /// Captured once in the constructor; Cancel restores it and PendingChanges compares against
        /// it.
        /// </summary>
        private readonly DateTime _startingValue;

        public ActionParamDateTimeWrapper(IFacade facade, ActionParamDateTime actionParamBool)
            : base(facade, actionParamBool)
        {
            _startingValue = actionParamBool.value;
        }

        [Refreshable]
        public DateTimeValue DisplayProperty => _displayProperty ?? (_displayProperty = new DateTimeValue(() => Label, DisplayPropertyTooltip.None)
        {
            DataSource = () => ActionParameter.value,
            OnUserChanged = () =>
            {
                // SetValue runs before UpdateParent, so the parent is notified only after the
                // parameter already holds the edited value.
                ActionParameter.SetValue(_displayProperty.BuildingValue);
                UpdateParent();
                return null;
            }
        });
        
        public override object ExposedParameterValue => DisplayProperty;

        public override bool OtherThanDefault => ActionParameter.value != ActionParameter.defaultValue;

        public override void SetToDefault()
        {
            ActionParameter.value = ActionParameter.defaultValue;
        }

        protected override void Cancel()
        {
            ActionParameter.value = _startingValue;
        }

        public override bool PendingChanges => _startingValue != ActionParameter.value;
        /// <summary>
        /// Must be strictly later than the local clock: a value equal to now is invalid, and a
        /// valid value becomes invalid once that moment passes.
        /// </summary>
        public override bool IsValid => ActionParameter.value > DateTime.Now;
    }
}
