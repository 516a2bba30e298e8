using System;

namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>A check-box cell; null stands for no value (or differing values).</summary>
    public class BoolValue : EditableDataValue<bool, bool?>
    {
        private bool? _displayValue;

        public BoolValue(Func<string> label = null, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None)
            : base(label, tooltip)
        {
        }

        public override bool BuildingValue => DisplayValue ?? false;

        /// <summary>Setting it outside a refresh runs the command for the change.</summary>
        public bool? DisplayValue
        {
            get => _displayValue;
            set
            {
                _displayValue = value;
                RaisePropertyChanged(nameof(DisplayValue));
                RunUserChange(value ?? false);
            }
        }

        protected override void OnRefresh()
        {
            if (DataSource != null)
            {
                DisplayValue = DataSource();
            }
            base.OnRefresh();
        }
    }
}
