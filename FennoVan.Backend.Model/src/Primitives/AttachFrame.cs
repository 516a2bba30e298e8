/*
 * A Frame variant that adds an attach mode and keeps it in step with the data-layer AttachFrame it
 * is mapped to. The loading constructor reads the mode from a data item, Convert writes it back
 * before the base class converts the shared frame state, and the property-changed hook applies an
 * incoming mode change to the backing field.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Primitives
{
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Primitives.AttachFrame))]
    public class AttachFrame : Frame
    {
        #region ctor
        internal AttachFrame(IModelManager modelManager)
            : base(modelManager)
        {

        }

        internal AttachFrame(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Any other item type keeps the default mode of Set; the base constructor has already
            // run with the same item.
            if (!(item is Core.Data.Primitives.AttachFrame aFrame))
                return;

            _mode = aFrame.Mode;
        }
        #endregion

        #region properties
        public override string DefaultName => "Attach Frame";

        private AttachMode _mode = AttachMode.Set;
        public AttachMode Mode { get => _mode; set => Set(ref _mode, value); }
        #endregion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Primitives.AttachFrame attachFrame)
            {
                attachFrame.Mode = Mode;
            }

            base.Convert(converter, item);
        }

        #region hooks
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(Mode))
            {
                // Writes the field directly rather than through the Mode setter, so Set is not
                // called again from inside the hook; newValue must unbox to AttachMode or the cast
                // throws.
                _mode = (AttachMode)newValue;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
