/*
 * Edits a date and time: a refresh loads DisplayValue from DataSource, and setting the value
 * outside a refresh runs the command from OnUserChanged.
 */
using System;
namespace UI.BusinessLogic.DisplayProperties
{
    public class DateTimeValue : EditableDataValue<DateTime, DateTime?>
    {
        #region Do Not Use Property Display Values

        private DateTime? _displayValue;

        #endregion

        public DateTimeValue(Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None) : base( label, tooltip)
        {
        }


        public DateTime? DisplayValue
        {
            get { return _displayValue; }
            set
            {
                _displayValue = value;
                RaisePropertyChanged(nameof(DisplayValue));

                // Writes made during a refresh run no command; writes outside a refresh, such as
                // user edits, do.
                if (!InRefresh)
                {
                    var command = OnUserChanged?.Invoke();
                    if (command != null)
                    {
                        UpdateCommandDescriptionIfNeeded(command);
                        command.Run();
                    }
                }
            }
        }
        public DateTime CurrentTime
        {
            get
            {
                return DateTime.Now;
            }
        }
        public override DateTime BuildingValue
        {
            get
            {
                // A cleared value builds as the current time.
                return DisplayValue.HasValue ? DisplayValue.Value : DateTime.Now;
            }
        }

        protected override void OnRefresh()
        {
            DisplayValue = DataSource();
            base.OnRefresh();
            // Notified on every refresh so that bindings read the clock again, since CurrentTime
            // raises no change event of its own.
            RaisePropertyChanged(nameof(CurrentTime));
        }
    }
}
