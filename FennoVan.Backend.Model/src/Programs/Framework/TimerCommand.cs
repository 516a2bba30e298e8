/*
 * A command holding a wait time, mapped to the data-layer TimerCommand. The loading constructor
 * reads the wait time from a data item, Convert writes it back before the base conversion, and the
 * hook applies an incoming change to the field.
 */
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Core.Data.Programs.Framework;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Framework
{
    [TypeMapping(typeof(Core.Data.Programs.Framework.TimerCommand))]
    public class TimerCommand : Commands.Command
    {
        #region ctor
        internal TimerCommand(IModelManager modelManager)
            : base(modelManager)
        {

        }

        internal TimerCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Programs.Framework.TimerCommand tc))
                return;

            // A data item of a different type keeps the default of 5.
            _waitTime = tc.WaitTime;
        }
        #endregion

        #region properties
        public override string DefaultName => "Timer Cmd";

        private double _waitTime = 5;
        /// <summary>
        /// No range check is made here; any double, including zero or a negative value, is
        /// accepted.
        /// </summary>
        public double WaitTime { get => _waitTime; set => Set(ref _waitTime, value); }
        #endregion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Framework.TimerCommand timerCommand)
            {
                timerCommand.WaitTime = WaitTime;
            }

            base.Convert(converter, item);
        }

        #region hooks
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(WaitTime))
            {
                // Writes the field directly without calling Set; newValue must unbox to double or
                // the cast throws.
                _waitTime = (double)newValue;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
