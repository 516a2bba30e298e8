/*
 * Exposes the linear offset of a cone construction's cloud-extraction settings as an editable
 * length field, shown in the advanced cloud-extraction inputs. Typed access to the settings and
 * the construction comes from the shared base class.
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
    public class ConeGeometryConstructionCloudExtractionSettingsBindable : TypedSettingsBindableBase<ConeCloudExtractionSettings>
    {
        /// <summary>
        /// Created on the first read of LinearOffset and reused afterwards.
        /// </summary>
        LengthValue _linearOffset;

        public ConeGeometryConstructionCloudExtractionSettingsBindable(IFacade facade, GeometryConstruction constructions) : base(facade, constructions) { }

        [Property(Group.Inputs_CloudExtraction_Advanced, true, Composite = CompositeGroup.CylinderConeCloudExtractionSettings)]
        public LengthValue LinearOffset
        {
            get
            {
                // DataSource re-reads Settings on every call, so the field follows the current
                // settings and yields null when there are none. The callback reads _linearOffset
                // only when it runs, and by then the assignment has already completed.
                return _linearOffset ?? (_linearOffset = new LengthValue(() => _facade, () => Localization.Strings.Endpoint_Trim_Depth)
                {
                    DataSource = () => Settings?.LinearOffset,
                    OnUserChanged = () => new SetLinearOffsetCloudSettingsCommand(_facade, Construction.Yield(), _linearOffset.BuildingValue)
                });
            }
        }
    }
}
