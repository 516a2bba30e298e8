/*
 * Adds integer start, end and increment values to a command. A new loop uses 0, 5 and 1. These
 * values are loaded from and converted to the Core.Data ForLoop and are updated by property
 * messages, the same way as the base Command fields. IsLeaf is overridden to false, so commands
 * can be dropped Inside the loop.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Programs.Loops;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Loops
{
    [TypeMapping(typeof(Core.Data.Programs.Loops.ForLoop))]
    public class ForLoop : Command
    {
        #region Properties
        /// <summary>
        /// Defaults for a loop created in the model. The loading constructor overwrites them when
        /// the data is a ForLoop.
        /// </summary>
        private int _startValue = 0;
        private int _endValue = 5;
        private int _increment = 1;
        #endregion

        #region Constructors
        internal ForLoop(IModelManager modelManager) : base(modelManager)
        {
        }

        internal ForLoop(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            // The base constructor has already loaded the shared fields and children. A
            // non-ForLoop source leaves the defaults above in place.
            var forLoop = item as Core.Data.Programs.Loops.ForLoop;

            if (forLoop != null)
            {
                _startValue = forLoop.StartValue;
                _endValue = forLoop.EndValue;
                _increment = forLoop.Increment;
            }
        }
        #endregion

        #region Properties

        public override string DefaultName => "For Loop";

        /// <summary>
        /// Lets Drop place commands Inside this loop's Children.
        /// </summary>
        public override bool IsLeaf => false;

        public int StartValue
        {
           get => _startValue;
            // Plain Set, unlike IsSynchronous: changing loop bounds does not clear IsValid.
            set => Set(ref _startValue,value);
        }

        public int EndValue
        {
            get => _endValue;
            set => Set(ref _endValue, value);
        }

        public int Increment
        {
            get => _increment;
            set => Set(ref _increment, value);
        }
        #endregion

        #region Convert

        /// <summary>
        /// Writes the loop values first, then lets Command.Convert add the shared fields and the
        /// converted Children and Preconditions.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Loops.ForLoop forLoop)
            {
                forLoop.StartValue = StartValue;
                forLoop.EndValue = EndValue;
                forLoop.Increment = Increment;
            }
            base.Convert(converter, item);
        }
        #endregion

        /// <summary>
        /// Updates only the loop fields from a message. Every name, including these, is then passed
        /// to Command for the shared fields.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(StartValue):
                    _startValue = (int)newValue;
                    break;
                case nameof(EndValue):
                    _endValue = (int)newValue;
                    break;
                case nameof(Increment):
                    _increment = (int)newValue;
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
