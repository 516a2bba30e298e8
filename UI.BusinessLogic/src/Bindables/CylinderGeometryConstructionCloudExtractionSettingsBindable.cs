/*
 * Exposes the linear offset of a cylinder construction's cloud-extraction settings as an editable
 * length field. It shares its composite group with the cone variant but issues a cylinder-specific
 * command on edit.
 */
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;

namespace UI.BusinessLogic.Bindables
{
    public class CylinderGeometryConstructionCloudExtractionSettingsBindable : TypedSettingsBindableBase<CylinderCloudExtractionSettings>
    {
        /// <summary>
        /// Built lazily by LinearOffset and kept for the lifetime of this bindable.
        /// </summary>
        LengthValue _linearOffset;

        public CylinderGeometryConstructionCloudExtractionSettingsBindable(IFacade facade, GeometryConstruction toys) : base(facade, toys) { }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.CylinderConeCloudExtractionSettings)]
        public LengthValue LinearOffset
        {
            get
            {
                // Null settings give a null value rather than an exception. A user edit builds a
                // command carrying the construction and the field's BuildingValue, read from the
                // stored field at edit time.
                return _linearOffset ?? (_linearOffset = new LengthValue(() => _facade, () => Localization.Strings.Endpoint_Trim_Depth)
                {
                    DataSource = () => Settings?.LinearOffset,
                    OnUserChanged = () => new SetLinearOffsetForCylinderCloudSettingsCommand(_facade, Construction.Yield(), _linearOffset.BuildingValue)
                });
            }
        }
    }
}
