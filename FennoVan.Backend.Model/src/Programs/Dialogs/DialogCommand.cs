/*
 * A command carrying a text, mapped to the data-layer DialogCommand. The loading constructor reads
 * the text from a data item, Convert writes it back before the base conversion, and the hook
 * applies an incoming text change to the field.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Programs.Dialogs;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Dialogs
{
    [TypeMapping(typeof(Core.Data.Programs.Dialogs.DialogCommand))]
    public class DialogCommand : Commands.Command
    {
        #region ctor
        internal DialogCommand(IModelManager modelManager)
            : base(modelManager)
        {

        }

        internal DialogCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Programs.Dialogs.DialogCommand dc))
                return;

            // A data item of any other type leaves the text null.
            _text = dc.Text;
        }
        #endregion

        #region properties
        public override string DefaultName => "Dialog Cmd";

        private string _text;
        public string Text { get => _text; set => Set(ref _text, value); }
        #endregion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Dialogs.DialogCommand dialogCommand)
            {
                dialogCommand.Text = Text;
            }
            base.Convert(converter, item);
        }

        #region hooks
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(Text))
            {
                // Writes the field directly, skipping Set; a non-string newValue makes the cast
                // throw, while null is accepted.
                _text = (string)newValue;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
