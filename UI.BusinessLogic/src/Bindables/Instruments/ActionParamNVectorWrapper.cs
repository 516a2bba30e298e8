/*
 * Adapts a vector-valued action parameter for UI binding through a CoordinateValue editor created
 * on first access, whose three component texts also feed a label and a button caption. User edits
 * go through ResolveVectorAndUpdateParameter, which stores the vector and notifies the parent. The
 * vector read at construction is the baseline for Cancel and for tolerance-based change detection.
 * Validity depends only on the editor's three per-component invalid flags.
 */
using GARSALIA.Instruments;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using GARSALIA.Core;


namespace UI.BusinessLogic.Bindables.Instruments
{
    public class ActionParamNVectorWrapper : ActionParameterWrapper<ActionParamNVector>
    {
        private CoordinateValue _displayProperty;
        private readonly NVector _startingValue;
        private ButtonValue _displayValue;

        public ActionParamNVectorWrapper(IFacade facade, ActionParamNVector actionParameter)
            : base(facade, actionParameter)
        {
            _startingValue = actionParameter.value;
        }

        [Refreshable]
        public CoordinateValue DisplayProperty => _displayProperty ??
            (_displayProperty = new CoordinateValue(() => _facade, () => Label, DisplayPropertyTooltip.None, ActionParameter.isReadOnly)
            {
                DataSource = () => ActionParameter.value,
                CommandWhenChanged = value =>
                {
                    ResolveVectorAndUpdateParameter(value);
                    return null;
                }
            });


        /// <summary>
        /// Puts the editor's three component texts in parentheses, separated by a comma and a
        /// space. It is recomputed on each read, so ProcessorRefresh raises its change explicitly.
        /// </summary>
        public string DisplayLabel => $"({DisplayProperty.BindableText}, {DisplayProperty.BindableText2}, {DisplayProperty.BindableText3})";

        [Refreshable]
        public ButtonValue DisplayValue => _displayValue ??
            (_displayValue =
        new ButtonValue(() => $"({DisplayProperty.BindableText},{DisplayProperty.BindableText2},{DisplayProperty.BindableText3})", () => null, DisplayPropertyTooltip.None
            , HorizontalAlignment.Center)
            {
                OnUserClicked = () => null,
                VisibilityCheck = () => true
            });

        public override object ExposedParameterValue => DisplayProperty;

        public override bool OtherThanDefault => false;

        public override void SetToDefault()
        {
        }

        protected override void Cancel()
        {
            ActionParameter.value = _startingValue;
        }

        public override bool PendingChanges
        {
            get
            {
                // The comparison uses a tolerance of 1e-14, so tiny round-off differences in the
                // stored vector do not count as a pending edit.
                return !_startingValue.IsEqualWithinTolerance(ActionParameter.value, 1e-14);
            }
        }

        public override bool IsValid
        {
            get
            {
                bool res = false;
                // Valid only when none of the three component flags is set; a null editor or flag
                // counts as not invalid.
                if (!(DisplayProperty?.DisplayValueIsInvalid ?? false))
                {
                    if (!(DisplayProperty?.DisplayValueIsInvalid2 ?? false))
                    {
                        if (!(DisplayProperty?.DisplayValueIsInvalid3 ?? false))
                        {
                            res = true;
                        }
                    }
                }
                return res;
            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // DisplayLabel is computed rather than stored, so its change is announced here after
            // the base refresh.
            RaisePropertyChanged(nameof(DisplayLabel));
        }

        private void ResolveVectorAndUpdateParameter(NVector value)
        {
            // The vector is stored before UpdateParent runs, so the parent sees the new value.
            ActionParameter.SetValue(value);
            UpdateParent();
        }
    }
}
