/*
 * View model for a data-fields toy that holds a thread-safe list of custom rich-text fields. The
 * serialization constructor rebuilds that list from the "CustomRtbFields" entry, or else converts
 * an older "CustomFields" list of Field objects. Either way, each entry is wrapped and registered
 * through the rich-text helper. GetObjectData writes only "CustomRtbFields", so a file loaded from
 * the older key is saved under the newer one. AddCustomField ignores fields whose type name is
 * already present and notifies the DataFields bindable when the list grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class DataFieldsToyViewModel : ToyViewModel<DataFieldsToy>
    {
        [Container(Group.Fields, Group.None, MappingConstants.DefaultPriority, null, false, Order = 10)]
        public ContainerDetail FieldsContainer { get; } = new ContainerDetail { IsExpanded = true };

        public DataFieldsToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomFields = new GarsaliaThreadSafeList<IRtbCustomField>();
            // The older key is read only when "CustomRtbFields" is absent. When neither key is
            // present, the list stays empty.
            if (info.GetValue("CustomRtbFields", out List<SerializableRtbCustomField> customFieldsSerializable))
            {
                foreach (var field in customFieldsSerializable)
                {
                    CustomFields.Add(RtbHelper.WrapAndRegisterSerializableCustomField(field));
                }
            }
            else if (info.GetValue("CustomFields", out GarsaliaThreadSafeList<Field> oldFields))
            {
                //This is probably opening a file saved in an old version
                foreach (var field in oldFields)
                {
                    // Each legacy Field is first converted to the serializable form so that it
                    // takes the same wrapping path as current entries.
                    CustomFields.Add(RtbHelper.WrapAndRegisterSerializableCustomField(new SerializableRtbCustomField(field)));
                }
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            List<SerializableRtbCustomField> serializableFields = new List<SerializableRtbCustomField>();
            foreach (IRtbCustomField field in CustomFields)
            {
                // Live fields are converted to their serializable form because the list stores the
                // interface type.
                serializableFields.Add(new SerializableRtbCustomField(field));
            }
            // This key must match the one the serialization constructor reads first.
            info.AddValue("CustomRtbFields", serializableFields);
            base.GetObjectData(info, context);
        }

        public DataFieldsToyViewModel(DataFieldsToy toy, IFacade facade)
            : base(toy, facade, VisibilityState.Visible)
        {
            // A newly created toy view model starts with no custom fields.
            CustomFields = new GarsaliaThreadSafeList<IRtbCustomField>();
        }

        public override string IconResource => "DataFieldTreeIcon";

        public GarsaliaThreadSafeList<IRtbCustomField> CustomFields { get; }

        private DataFieldsBindable _dataFieldsBindable;

        /// <summary>
        /// The bindable wrapper is created on first access and reused afterwards, so change
        /// notifications reach the instance that the view is bound to.
        /// </summary>
        [Property(Group.Fields, false, 0, "DataFieldsTemplate", CompositeGroup.None, false)]
        public DataFieldsBindable DataFields => _dataFieldsBindable ?? (_dataFieldsBindable = new DataFieldsBindable(this));

        public void AddCustomField(IRtbCustomField fieldToAdd)
        {
            //If the field you are trying to add already exists, don't add and return
            if (CustomFields.Select(f => f.FieldTypeName).Contains(fieldToAdd.FieldTypeName)) return;
            CustomFields.Add(fieldToAdd);
            DataFields.RaisePropertyChanged(nameof(DataFieldsBindable.CustomDataFields));
        }

        /// <summary>
        /// Resolved once per type from the shared injector and used by the serialization
        /// constructor to wrap and register loaded fields.
        /// </summary>
        private static readonly IGarsaliaRichTextBoxHelper RtbHelper = GarsaliaLightVmBase.Injector.GetInstance<IGarsaliaRichTextBoxHelper>();
    }
}
