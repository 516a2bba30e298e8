using System;
using UI.BusinessLogic.Models;
using UI.Interfaces.Reports;

namespace UI.BusinessLogic.ViewModels.Toys
{
    /// <summary>
    /// Global object for deserializing ISerializableRtbCustomField field objects.  There are several types of
    /// fields that fit the same profile and they all get deserialized into this type.
    /// </summary>
    [Serializable]
    public class SerializableRtbCustomField : ISerializableRtbCustomField
    {
        /// <inheritdoc />
        public string FieldDescription;

        /// <inheritdoc />
        public string FieldKey;

        /// <inheritdoc />
        public string Value;

        /// <inheritdoc />
        public string Description { get => FieldDescription; set => FieldDescription = value; }

        /// <inheritdoc />
        public string Key { get => FieldKey; set => FieldKey = value; }

        /// <inheritdoc />
        public string SavedValue { get => Value; set => Value = value; }

        /// <summary>
        /// Constructor that uses an IRtbCustomField to initialize this object.
        /// </summary>
        public SerializableRtbCustomField(IRtbCustomField field)
        {
            // The key comes from FieldTypeName, whereas the other constructor uses Field.Key.
            FieldDescription = field.Description;
            FieldKey = field.FieldTypeName;
            Value = field.Value;
        }

        /// <summary>
        /// Constructor that uses a UI field to initialize this object.
        /// </summary>
        public SerializableRtbCustomField(Field field)
        {
            FieldDescription = field.Description;
            FieldKey = field.Key;
            // Only FieldString carries a value. Other field types are stored with a null Value.
            var fieldstring = field as FieldString;
            Value = fieldstring?.Value;
        }
    }
}
