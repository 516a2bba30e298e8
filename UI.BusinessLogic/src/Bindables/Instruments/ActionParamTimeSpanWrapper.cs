/*
 * Adapts a time-span action parameter by exposing its raw value directly. The value read at
 * construction is the baseline for Cancel and pending changes, and reset uses the parameter's own
 * default.
 */
using System;
using GARSALIA.Instruments;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class ActionParamTimeSpanWrapper : ActionParameterWrapper<ActionParamTimeSpan>
    {
        private TimeSpan _startingValue;

        public ActionParamTimeSpanWrapper(IFacade facade, ActionParamTimeSpan actionParameter)
            : base(facade, actionParameter)
        {
            _startingValue = actionParameter.value;
        }

        private TimeSpan CurrentTimeSpan
        {
            get => ActionParameter.value;
            set
            {
                if (ActionParameter.value == value)
                {
                    return;
                }

                ActionParameter.value = value;

                RaisePropertyChanged(nameof(CurrentTimeSpan));
            }
        }
        /// <summary>
        /// The raw TimeSpan is exposed rather than a display object, so ProcessorRefresh raises its
        /// change explicitly so that bindings read it again.
        /// </summary>
        public override object ExposedParameterValue => ActionParameter.value;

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
        /// Must be strictly positive: zero is invalid, as is any negative span, while a span of one
        /// second passes.
        /// </summary>
        public override bool IsValid => ActionParameter.value > new TimeSpan(0, 0, 0, 0);

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ExposedParameterValue));
        }
    }
}
